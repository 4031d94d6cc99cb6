/*
 * Supplies record viewers and editors, offering an editor only after checks on the record's
 * catalog server. GetEditorForRecord first calls CanEditMetadataRecord, which returns false for a
 * missing server, a server that disallows editing, an empty edit URL, a service whose capabilities
 * lack the extended capabilities block, or any exception while querying the service. A record that
 * passes is copied into a SchemaViewer with view name "edit". That viewer gets a browser control
 * pointed at the server's edit URL, with a query from EditorQuery.
 */
using System;
using SchemaProviderCommon;
using SchemaProviderDefinitions;
using LANVARIO.Ogc.Csw.Client;
using LANVARIO.Ogc.Ows.Client;

namespace TeltaTroMangerSchemaProvider
{
    class TeltaTroMangerSchemaProviderImpl : ISchemaViewerProvider
    {
        public IRecordViewer GetViewerForRecord(string viewName, string xmlRecord, ISchemaInfo schemaInfo)
        {
            // Always null, so this provider gives no viewer for any view name, and callers must
            // handle null.
            return null;
        }

        /// <summary>
        /// False unless the server exists, allows editing, has an edit URL and reports
        /// extended capabilities.
        /// </summary>
        public bool CanEditMetadataRecord(IRecordViewer inputRecord, ISchemaInfo schemaInfo)
        {
            if (inputRecord.CatalogServer == null)
            {
                return false;
            }
            if (!inputRecord.CatalogServer.CanEdit)
            {
                return false;
            }

            if (String.IsNullOrEmpty(inputRecord.CatalogServer.EditUrl))
            {
                return false;
            }

            OGC_Service service = null;
            try
            {
                // Building the service and reading its capabilities can throw, and the catch below
                // turns any such failure into false.
                service = new OGC_Service(inputRecord.CatalogServer.Url, null);
                if (service == null)
                {
                    return false;
                }
                // Only the last link is null-checked here, so a null Capabilities or
                // OperationsMetadata throws, lands in the catch and also yields false.
                if (service.Capabilities.OperationsMetadata.LanvarioExtendedCapabilities == null)
                {
                    return false;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns null unless CanEditMetadataRecord allows it.
        /// </summary>
        public IRecordViewer GetEditorForRecord(IRecordViewer inputRecord, ISchemaInfo schemaInfo)
        {
            if (!CanEditMetadataRecord(inputRecord, schemaInfo))
            {
                return null;
            }

            // The fields are copied onto a new viewer while the view name is set to "edit", so
            // these assignments leave the input record's own properties unchanged.
            var viewer = new SchemaViewer();
            viewer.RawValue = inputRecord.RawValue;
            viewer.ViewName = "edit";
            viewer.OutputSchema = inputRecord.OutputSchema;
            viewer.BoundingBox = inputRecord.BoundingBox;
            viewer.CatalogServer = inputRecord.CatalogServer;
            viewer.ID = inputRecord.ID;

            var uc = new BrowserUserControl();
            if ( viewer.CatalogServer.EditUrl == null )
            {
                return null;
            }
            uc.SetUri(viewer.CatalogServer.EditUrl);
            uc.UrlQuery = EditorQuery(viewer.ID, viewer.OutputSchema);
            viewer.UserControl = uc;
            return viewer;
        }

        /// <summary>
        /// The editor page's query, with the id and schema escaped, for example
        /// "id=42&amp;outputSchema=http%3A%2F%2Fwww.opengis.net%2Fcat%2Fcsw%2F2.0.2&amp;melsanex=true".
        /// </summary>
        private static string EditorQuery(string id, string outputSchema)
        {
            return String.Format("id={0}&outputSchema={1}&melsanex=true", Uri.EscapeDataString(id ?? ""), Uri.EscapeDataString(outputSchema ?? ""));
        }
    }
}
