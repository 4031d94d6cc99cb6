/*
 * Holds the assembly's major, minor, build and revision numbers as string constants in an internal
 * class.
 */
namespace LANVARIO.CatalogBrowser {
    internal class AssemblyVersionInfo {
        public const string MajorVersion = "7";
        public const string MinorVersion = "0";
        public const string BuildNumber = "0";
        public const string Revision = "1";

        public AssemblyVersionInfo() {}

    }
}
