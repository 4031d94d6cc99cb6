using System;
using System.Collections.Generic;
using SchemaProviderDefinitions;
using System.Windows.Data;
using System.Xml;
using System.Text.RegularExpressions;

namespace CswRecordSchemaProvider
{
    public static class Register
    {
        /// <summary>
        /// Overloads let the host collect viewer providers and search providers separately.
        /// </summary>
        public static void AddProviders(ICollection<ISchemaViewerProvider> list)
        {
            list.Add(new CswSchemaViewerProvider());
            list.Add(new dcMetadataSchemaViewerProvider());
        }

        public static void AddProviders(ICollection<ISearchSemanticsProvider> list)
        {
            list.Add(new CswSchemaSearchDefinitionImpl());
        }

    }
    /// <summary>
    /// Accepts CSW 2.0.2 records whose root is Record, SummaryRecord or BriefRecord. Anything else,
    /// including XML that does not parse, returns null.
    /// </summary>
    class CswSchemaViewerProvider : ISchemaViewerProvider
    {
        public IRecordViewer GetViewerForRecord(string viewName, string xmlRecord, ISchemaInfo schemaInfo)
        {
            SchemaViewer record = new SchemaViewer();
            record.RawValue = xmlRecord;
            record.ViewName = viewName;

            XmlDocument doc = new XmlDocument();
            bool needsSchema = false;

            // There are two record schemas specific to the 2.0.2 version of CSW.
            // summaryRecord and briefRecord that use the Dublin Core schema types.
            try
            {
                doc.LoadXml(xmlRecord);
            }
            catch (XmlException)
            {
                // Failed to load the xml (likely due to invalid format), no need to go any further.
                return null;
            }

            string cswPrefix;
            // A prefix of "" means CSW is the default namespace. It then equals the root's empty
            // Prefix and reaches the name check below.
            cswPrefix = doc.DocumentElement.GetPrefixOfNamespace("http://www.opengis.net/cat/csw/2.0.2");

            if (string.IsNullOrEmpty(cswPrefix))
            {
                // The Document element is found w/ no prefixes.  Unless its namespace is the
                // CSW 2.0.2 or the Dublin Core namespace, we aren't interested.
                if (doc.DocumentElement.NamespaceURI != "http://www.opengis.net/cat/csw/2.0.2" &&
                    doc.DocumentElement.NamespaceURI != "http://purl.org/dc/elements/1.1/")
                    return null;
            }

            record.OutputSchema = "http://www.opengis.net/cat/csw/2.0.2";

            // A prefixed root in another namespace never matches a CSW prefix and falls through to
            // return null.
            if (doc.DocumentElement.Prefix == cswPrefix)
            {
                //* If it has a CSW 2.0.2 prefix, we'll check to see if it has a record prefix that is
                //appropriate, but we won't necessarily return a result if it does not.
                if (doc.DocumentElement.LocalName == "SummaryRecord" ||
                    doc.DocumentElement.LocalName == "BriefRecord" ||
                    doc.DocumentElement.LocalName == "Record")
                {
                    needsSchema = true; // we found the schema we need, and no good DC data yet.

                    XmlDataProvider sourceProvider = new XmlDataProvider();

                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);

                    string CSW_NS = "http://www.opengis.net/cat/csw/2.0.2";
                    string DC_NS = "http://purl.org/dc/elements/1.1/";
                    string DCTERMS_NS = "http://purl.org/dc/terms/";
                    string GEONET_NS = "http://www.fao.org/geonetwork";
                    string OWS_NS = "http://www.opengis.net/ows";

                    nsmgr.AddNamespace("dc", DC_NS);
                    nsmgr.AddNamespace("dct", DCTERMS_NS);
                    nsmgr.AddNamespace("csw", CSW_NS);
                    nsmgr.AddNamespace("geonet", GEONET_NS);
                    nsmgr.AddNamespace("ows", OWS_NS);
                    nsmgr.AddNamespace("ogc", "http://www.opengis.net/ogc");
                    // XPath bindings in the views can use these prefixes through the data
                    // provider.
                    sourceProvider.XmlNamespaceManager = nsmgr;

                    sourceProvider.Document = doc;

                    // View names come in any case (ElementSetType names); "standard" is the
                    // summary view, and any other name gets the brief view.
                    if (string.Equals(viewName, "full", StringComparison.OrdinalIgnoreCase))
                        record.UserControl = new CswRecord();
                    else if (string.Equals(viewName, "summary", StringComparison.OrdinalIgnoreCase) || string.Equals(viewName, "standard", StringComparison.OrdinalIgnoreCase))
                        record.UserControl = new CswSummary();
                    else
                        record.UserControl = new CswBrief();

                    record.UserControl.DataContext = sourceProvider;

                    // Try to find an id in the record.
                    XmlNode refNode = doc.DocumentElement.SelectSingleNode("//dc:identifier", nsmgr);
                    // Takes the first dc:identifier anywhere in the document, not only under the
                    // root.
                    if (refNode != null)
                        record.ID = refNode.InnerText;
                    else
                        record.IsEditable = false; // Don't support editing without an id

                    record.BoundingBox = ReadBoundingBox(doc, nsmgr);
                }
            }

            // It doesn't really need a schema.
            
            if (needsSchema == false)
                return null;

            // Reached only for a CSW root named SummaryRecord, BriefRecord or Record.
            return record;
        }

        /// <summary>
        /// Reads the record's ows:BoundingBox as west, south, east, north. Null unless both corners
        /// are there and parse; a FormatException leaves the record without a box.
        /// </summary>
        private static LANVARIO.Ogc.Ows.BoundingBox ReadBoundingBox(XmlDocument doc, XmlNamespaceManager nsmgr)
        {
            bool haveLower = false;
            bool haveUpper = false;
            try
            {
                double west = 0;
                double south = 0;
                double east = 0;
                double north = 0;
                XmlNode refNode = doc.DocumentElement.SelectSingleNode("//ows:BoundingBox/ows:LowerCorner", nsmgr);

                if (refNode != null)
                {
                    // Puts a space before each minus sign that follows a digit, so coordinates
                    // written with no gap still split. "10.5-20.25" becomes "10.5 -20.25", giving
                    // 10.5 and -20.25, while an exponent such as 1e-5 stays whole.
                    string bBox = Regex.Replace(refNode.InnerText, @"(?<=[\d.])-", " -");
                    // The last space splits X from Y. Stray spaces left on the X part
                    // are allowed by NumberStyles.Float.
                    int space = bBox.LastIndexOf(' ');
                    if (space > -1)
                    {
                        // Invariant culture so a decimal point parses the same on
                        // every machine locale.
                        west = System.Double.Parse(bBox.Substring(0, space), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                        south = System.Double.Parse(bBox.Substring(space + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                        haveLower = true;
                    }
                }

                refNode = doc.DocumentElement.SelectSingleNode("//ows:BoundingBox/ows:UpperCorner", nsmgr);
                if (refNode != null)
                {
                    string bBox = Regex.Replace(refNode.InnerText, @"(?<=[\d.])-", " -");
                    int space = bBox.LastIndexOf(' ');

                    if (space > -1)
                    {
                        east = System.Double.Parse(bBox.Substring(0, space), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                        north = System.Double.Parse(bBox.Substring(space + 1), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
                        haveUpper = true;
                    }
                }

                if (haveLower && haveUpper)
                {
                    return new LANVARIO.Ogc.Ows.BoundingBox(west, south, east, north);
                }
            }
            catch (FormatException) { }
            return null;
        }

        public IRecordViewer GetEditorForRecord(IRecordViewer inputRecord, ISchemaInfo schemaInfo)
        {
            return null;
        }

        public bool CanEditMetadataRecord(IRecordViewer inputRecord, ISchemaInfo schemaInfo)
        {
            return false;
        }
    }


    /// <summary>
    /// Accepts a Dublin Core root named metadata and shows it in the same views as CSW records. No
    /// bounding box is read. A missing identifier does not clear IsEditable.
    /// </summary>
    class dcMetadataSchemaViewerProvider : ISchemaViewerProvider
    {
        public IRecordViewer GetViewerForRecord(string viewName, string xmlRecord, ISchemaInfo schemaInfo)
        {
            SchemaViewer record = new SchemaViewer();
            record.RawValue = xmlRecord;
            record.ViewName = viewName;

            XmlDocument doc = new XmlDocument();
            bool needsSchema = false;

            // There are two record schemas specific to the 2.0.2 version of CSW.
            // summaryRecord and briefRecord that use the Dublin Core schema types.
            try
            {
                doc.LoadXml(xmlRecord);
            }
            catch (XmlException)
            {
                // Failed to load the xml (likely due to invalid format), no need to go any further.
                return null;
            }

            string dcPrefix;
            // A prefix of "" means Dublin Core is the default namespace. It then equals the root's
            // empty Prefix.
            dcPrefix = doc.DocumentElement.GetPrefixOfNamespace("http://purl.org/dc/elements/1.1/");

            if (string.IsNullOrEmpty(dcPrefix))
            {
                // The Document element is found w/ no prefixes.  Unless its namespace is the
                // Dublin Core namespace, we aren't interested.
                if (doc.DocumentElement.NamespaceURI != "http://purl.org/dc/elements/1.1/")
                    return null;
            }

            if (doc.DocumentElement.Prefix == dcPrefix)
            {
                //* If it has a DC prefix, we'll check to see if it has a record prefix that is
                //appropriate, but we won't necessarily return a result if it does not.
                if (doc.DocumentElement.LocalName == "metadata")
                {
                    // Any other local name in the DC namespace returns null.
                    needsSchema = true; // we found the schema we need, and no good DC data yet.

                    XmlDataProvider sourceProvider = new XmlDataProvider();

                    XmlNamespaceManager nsmgr = new XmlNamespaceManager(doc.NameTable);

                    string CSW_NS = "http://www.opengis.net/cat/csw/2.0.2";
                    string DC_NS = "http://purl.org/dc/elements/1.1/";
                    string DCTERMS_NS = "http://purl.org/dc/terms/";
                    string GEONET_NS = "http://www.fao.org/geonetwork";
                    string OWS_NS = "http://www.opengis.net/ows";

                    nsmgr.AddNamespace("dc", DC_NS);
                    nsmgr.AddNamespace("dct", DCTERMS_NS);
                    nsmgr.AddNamespace("csw", CSW_NS);
                    nsmgr.AddNamespace("geonet", GEONET_NS);
                    nsmgr.AddNamespace("ows", OWS_NS);
                    nsmgr.AddNamespace("ogc", "http://www.opengis.net/ogc");
                    sourceProvider.XmlNamespaceManager = nsmgr;

                    sourceProvider.Document = doc;

                    if (string.Equals(viewName, "full", StringComparison.OrdinalIgnoreCase))
                        record.UserControl = new CswRecord();
                    else if (string.Equals(viewName, "summary", StringComparison.OrdinalIgnoreCase) || string.Equals(viewName, "standard", StringComparison.OrdinalIgnoreCase))
                        record.UserControl = new CswSummary();
                    else
                        record.UserControl = new CswBrief();

                    record.UserControl.DataContext = sourceProvider;

                    // Try to find an id in the record.
                    XmlNode refNode = doc.DocumentElement.SelectSingleNode("//dc:identifier", nsmgr);
                    if (refNode != null)
                        record.ID = refNode.InnerText;
                }

            }

            // It doesn't really need a schema.
            if (needsSchema == false)
                return null;

            return record;
        }

        public IRecordViewer GetEditorForRecord(IRecordViewer inputRecord, ISchemaInfo schemaInfo)
        {
            return null;
        }

        public bool CanEditMetadataRecord(IRecordViewer inputRecord, ISchemaInfo schemaInfo)
        {
            return false;
        }
    }

}
