namespace SchemaProviderCommon
{
    using System.Collections.Generic;
    using System.Xml;
    using System.Windows.Controls;
    using LANVARIO.Ogc.Ows;
    using SchemaProviderDefinitions;

    /// <summary>
    /// The record viewer that schema providers fill in: the record as received, the control that
    /// shows it and what was read from it. A record is editable unless its provider says otherwise.
    /// </summary>
    public class SchemaViewerBase : IRecordViewer
    {
        public SchemaViewerBase()
        {
            IsEditable = true;
        }

        public virtual string RawValue { get; set; }
        public bool IsEditable { get; set; }
        public UserControl UserControl { get; set; }
        public ICatalogServer CatalogServer { get; set; }
        public string ID { get; set; }
        public BoundingBox BoundingBox { get; set; }
        public string OutputSchema { get; set; }
        public string DetailOutputSchema { get; set; }
        public string ViewName { get; set; }
        public ISchemaInfo SchemaInfo { get; set; }

        /// <summary>
        /// The record's links (see DistributionInfo.ReadLinks).
        /// </summary>
        public virtual IEnumerator<IDistributionInfo> DistributionOptions
        {
            get { return DistributionInfo.ReadLinks(RawValue).GetEnumerator(); }
        }
    }

    /// <summary>
    /// One link of a record.
    /// </summary>
    public class DistributionInfo : IDistributionInfo
    {
        public DistributionInfo(string url, string protocol, string name, string description)
        {
            Url = url;
            Protocol = protocol;
            Name = name;
            Description = description;
        }

        /// <summary>
        /// The links of a record: each dct:references (its scheme is the protocol) and dc:URI
        /// (with protocol, name and description attributes). A link without a name takes the
        /// record's title.
        /// </summary>
        public static List<IDistributionInfo> ReadLinks(string xmlRecord)
        {
            List<IDistributionInfo> links = new List<IDistributionInfo>();
            if (string.IsNullOrEmpty(xmlRecord))
                return links;

            XmlDocument doc = new XmlDocument();
            doc.LoadXml(xmlRecord);
            XmlNode title = doc.SelectSingleNode("//*[local-name()='title' and namespace-uri()='" + DublinCore + "']");
            foreach (XmlElement link in doc.SelectNodes("//*[(local-name()='references' and namespace-uri()='" + DublinCoreTerms + "') or (local-name()='URI' and namespace-uri()='" + DublinCore + "')]"))
            {
                string name = link.GetAttribute("name");
                links.Add(new DistributionInfo(link.InnerText.Trim(), link.HasAttribute("scheme") ? link.GetAttribute("scheme") : link.GetAttribute("protocol"),
                    name.Length > 0 || title == null ? name : title.InnerText.Trim(), link.GetAttribute("description")));
            }
            return links;
        }

        private const string DublinCore = "http://purl.org/dc/elements/1.1/";
        private const string DublinCoreTerms = "http://purl.org/dc/terms/";

        public string Url { get; private set; }
        public string Protocol { get; private set; }
        public string Name { get; private set; }
        public string Description { get; private set; }
    }
}
