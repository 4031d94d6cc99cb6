using System;
using SchemaProviderCommon;
using SchemaProviderDefinitions;
using LANVARIO.Ogc.Csw.Client;
using LANVARIO.Ogc.Ows.Client;

namespace TeltaTroMangerSchemaProvider
{
    class TeltaTroMangerSchemaProviderImpl : ISchemaViewerProvider
    {
        /// <summary>
        /// This provider offers no read-only viewer, only an editor.
        /// </summary>
        public IRecordViewer GetViewerForRecord(string viewName, string xmlRecord)
        {
            return null;
        }

        /// <summary>
        /// Returns null unless the server exists, allows editing, has an edit URL and reports
        /// extended capabilities.
        /// </summary>
        public IRecordViewer GetEditorForRecord(IRecordViewer inputRecord)
        {
            if (inputRecord.CatalogServer == null)
            {
                return null;
            }
            if (!inputRecord.CatalogServer.CanEdit)
            {
                return null;
            }

            if (String.IsNullOrEmpty(inputRecord.CatalogServer.EditUrl))
            {
                return null;
            }

            OGC_Service service = null;
            // Any failure while fetching capabilities, including a null member along the chain,
            // means no editor rather than an exception.
            try
            {
                OperationTimeouts timeouts = null;
                service = new OGC_Service(inputRecord.CatalogServer.Url, timeouts);
                if (service == null)
                {
                    return null;
                }
                if (service.Capabilities.OperationsMetadata.LanvarioExtendedCapabilities == null)
                {
                    return null;
                }
            }
            catch
            {
                return null;
            }

            // The editor copies the record's identity, schema and extent and uses view name
            // "edit".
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
            // The id and schema are inserted unencoded, for example
            // "id=42&outputSchema=csw&melsanex=true".
            string qstring = String.Format("id={0}&outputSchema={1}&melsanex=true",viewer.ID,viewer.OutputSchema);
            uc.UrlQuery = qstring;
            viewer.UserControl = uc;
            return viewer;
        }
    }
}
