namespace SchemaProviderCommon
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows.Controls;
    using LANVARIO.Ogc.Ows;
    using SchemaProviderDefinitions;

    /// <summary>
    /// The record viewer that schema providers fill in: the record as received, the control that
    /// shows it and what was read from it. A record is editable unless its provider says otherwise.
    /// </summary>
    public class SchemaViewerBase : IRecordViewer
    {
        public virtual string RawValue { get; set; }
        public bool IsEditable { get; set; } = true;
        public UserControl UserControl { get; set; }
        public ICatalogServer CatalogServer { get; set; }
        public string ID { get; set; }
        public BoundingBox BoundingBox { get; set; }
        public string OutputSchema { get; set; }
        public string DetailOutputSchema { get; set; }
        public string ViewName { get; set; }
        public ISchemaInfo SchemaInfo { get; set; }

        /// <summary>
        /// No distribution options unless a provider's viewer offers some.
        /// </summary>
        public virtual IEnumerator<IDistributionInfo> DistributionOptions
        {
            get { return Enumerable.Empty<IDistributionInfo>().GetEnumerator(); }
        }
    }
}
