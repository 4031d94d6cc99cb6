/*
 * Sets the assembly and file version to 2.0.2.1262 and repeats its four parts as string constants
 * for internal use.
 */
using System.Reflection;

[assembly: AssemblyVersion("2.0.2.1262")][assembly: AssemblyFileVersion("2.0.2.1262")]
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
