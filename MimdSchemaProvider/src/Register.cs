using System.Collections.Generic;
using System.Xml;
using SchemaProviderCommon;
using SchemaProviderDefinitions;

namespace MimdSchemaProvider
{
    public static class Register
    {
        /// <summary>
        /// Adds the provider that gives a MIMD metadata record its editor.
        /// </summary>
        public static void AddProviders(ICollection<ISchemaViewerProvider> list)
        {
            list.Add(new MimdSchemaViewerProvider());
        }

        /// <summary>
        /// Contributes no search semantics providers; the list is left unchanged.
        /// </summary>
        public static void AddProviders(ICollection<ISearchSemanticsProvider> list)
        {
        }
    }

    /// <summary>
    /// Offers MimdEditFull for a record whose root is mimd:Metadata: read-only in the full view,
    /// editable as its editor. Brief and summary rows are left to the default viewer.
    /// </summary>
    class MimdSchemaViewerProvider : ISchemaViewerProvider
    {
        /// <summary>
        /// The full view carries the record's identifier and bounding box, so the record can be
        /// fetched again, deleted and drawn on the map.
        /// </summary>
        public IRecordViewer GetViewerForRecord(string viewName, string xmlRecord, ISchemaInfo schemaInfo)
        {
            if (!string.Equals(viewName, "full", System.StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            MimdSchema mimd = ReadRecord(xmlRecord);
            if (mimd == null)
            {
                return null;
            }

            SchemaViewerBase viewer = new SchemaViewerBase();
            viewer.RawValue = xmlRecord;
            viewer.ViewName = viewName;
            viewer.OutputSchema = MimdSchema.MIMD_NAMESPACE;
            viewer.SchemaInfo = schemaInfo;
            viewer.ID = mimd.Identifier;
            viewer.BoundingBox = new LANVARIO.Ogc.Ows.BoundingBox((double)mimd.BoundingBox.WestBoundLongitude, (double)mimd.BoundingBox.SouthBoundLatitude,
                                                                  (double)mimd.BoundingBox.EastBoundLongitude, (double)mimd.BoundingBox.NorthBoundLatitude);

            MimdEditFull view = new MimdEditFull();
            view.Tag = mimd;
            view.IsEnabled = false;
            viewer.UserControl = view;
            return viewer;
        }

        /// <summary>
        /// The editor loads the record from its Tag, and the edited XML comes back through
        /// ILocalEditor.GetEditedXml.
        /// </summary>
        public IRecordViewer GetEditorForRecord(IRecordViewer inputRecord, ISchemaInfo schemaInfo)
        {
            MimdSchema mimd = ReadRecord(inputRecord.RawValue);
            if (mimd == null)
            {
                return null;
            }

            SchemaViewerBase viewer = new SchemaViewerBase();
            viewer.RawValue = inputRecord.RawValue;
            viewer.ViewName = "edit";
            viewer.OutputSchema = inputRecord.OutputSchema;
            viewer.BoundingBox = inputRecord.BoundingBox;
            viewer.CatalogServer = inputRecord.CatalogServer;
            viewer.SchemaInfo = schemaInfo;
            viewer.ID = inputRecord.ID;

            MimdEditFull editor = new MimdEditFull();
            editor.Tag = mimd;
            viewer.UserControl = editor;
            return viewer;
        }

        public bool CanEditMetadataRecord(IRecordViewer inputRecord, ISchemaInfo schemaInfo)
        {
            return ReadRecord(inputRecord.RawValue) != null;
        }

        /// <summary>
        /// Null unless the XML parses and its root is mimd:Metadata.
        /// </summary>
        internal static MimdSchema ReadRecord(string xmlRecord)
        {
            XmlDocument doc = new XmlDocument();
            try
            {
                doc.LoadXml(xmlRecord);
            }
            catch (XmlException)
            {
                return null;
            }
            if (doc.DocumentElement.LocalName != "Metadata" || doc.DocumentElement.NamespaceURI != MimdSchema.MIMD_NAMESPACE)
            {
                return null;
            }

            XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace("mimd", MimdSchema.MIMD_NAMESPACE);
            MimdSchema mimd = new MimdSchema();
            mimd.ReadXML(doc, nsmgr);
            return mimd;
        }
    }
}
