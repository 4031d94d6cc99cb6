namespace LANVARIO.CatalogBrowser
{
    internal class AssemblyVersionInfo
    {
        /// <summary>
        /// The four parts of the version 2.0.2.1262, kept as strings so they can be joined into version text.
        /// </summary>
        public const string MajorVersion = "2";
        public const string MinorVersion = "0";
        public const string BuildNumber = "2";
        public const string Revision = "1262";
    }
}
