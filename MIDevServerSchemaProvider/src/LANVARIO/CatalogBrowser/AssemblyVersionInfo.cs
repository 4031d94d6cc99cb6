/*
 * Holds the version parts as string constants: major 2, minor 0, build 2, revision 1262.
 */
namespace LANVARIO.CatalogBrowser
{
    internal class AssemblyVersionInfo
    {
        public const string MajorVersion = "2";
        public const string MinorVersion = "0";
        public const string BuildNumber = "2";
        public const string Revision = "1262";
    }
}
