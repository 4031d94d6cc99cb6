namespace LANVARIO.CatalogBrowser
{
    internal class AssemblyVersionInfo
    {
        /// <summary>
        /// These strings are presumably combined into the assembly version as 2.0.2.1262.
        /// </summary>
        public const string MajorVersion = "2";
        public const string MinorVersion = "0";
        public const string BuildNumber = "2";
        public const string Revision = "1262";
    }
}
