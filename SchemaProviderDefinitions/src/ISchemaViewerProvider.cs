namespace SchemaProviderDefinitions
{
    /// <summary>
    /// Provides the Catalog Browser with a semantic view of XML metadata instances.
    /// </summary>
    public interface ISchemaViewerProvider
    {
        /// <summary>
        /// Returns a viewer for the given XML record and named view.
        /// </summary>
        IRecordViewer GetViewerForRecord(string viewName, string xmlRecord, ISchemaInfo schemaInfo);
    
        /// <summary>
        /// Builds an editor from an existing viewer instead of from raw XML.
        /// </summary>
        IRecordViewer GetEditorForRecord(IRecordViewer inputRecord, ISchemaInfo schemaInfo);

        /// <summary>
        /// Tells whether this provider would build an editor for the record.
        /// </summary>
        bool CanEditMetadataRecord(IRecordViewer inputRecord, ISchemaInfo schemaInfo);
    }
}
