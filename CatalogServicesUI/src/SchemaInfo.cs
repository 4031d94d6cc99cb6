/*
 * Adapts a catalog server to ISchemaInfo: it reports the library-catalog flag only when the
 * wrapped server is a concrete Server, and null for the profile and product version.
 */
using SchemaProviderDefinitions;

namespace CatalogServicesUI
{
    public class SchemaInfo : ISchemaInfo
    {
        public SchemaInfo(ICatalogServer catalogServer)
        {
            _catalogServer = catalogServer;
        }
        // Private member variables.
        #region Private Member Variables
        private ICatalogServer _catalogServer;
        #endregion
        // Public properties.

        public bool IsLibraryServiceCatalog
        {
            // Any other ICatalogServer implementation, or null, yields false instead of throwing.
            get { return _catalogServer as Server == null ? false : (_catalogServer as Server).IsLibraryCatalog; }
        }
        public string ProfileID { get { return null; } }
        public string ProductVersion { get { return null; } }
    }
}
