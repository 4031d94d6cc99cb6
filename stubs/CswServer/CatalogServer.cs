// Stands in for an OGC catalog server (CSW 2.0.2), which cannot be had here: an HttpListener on
// 127.0.0.1 that serves the Dublin Core csw:Records of an XML data file and answers GetCapabilities,
// GetRecords, GetRecordById, Transaction (Delete) and the vendor operation
// LANVARIO.InsertMIMDMetadata from those records. Changes are kept in memory, never written back.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Xml;
using System.Xml.Linq;

namespace CswServer
{
    public class CatalogServer : IDisposable
    {
        private static readonly XNamespace Csw = "http://www.opengis.net/cat/csw/2.0.2";
        private static readonly XNamespace Dc = "http://purl.org/dc/elements/1.1/";
        private static readonly XNamespace Dct = "http://purl.org/dc/terms/";
        private static readonly XNamespace Ows = "http://www.opengis.net/ows";
        private static readonly XNamespace Ogc = "http://www.opengis.net/ogc";
        private static readonly XNamespace Xlink = "http://www.w3.org/1999/xlink";
        private static readonly XNamespace Mimd = "http://www.lanvario.com/teltatro/metadata/1.0";

        private static readonly XName[] BriefElements = { Dc + "identifier", Dc + "title", Dc + "type", Ows + "BoundingBox", Ows + "WGS84BoundingBox" };
        private static readonly XName[] SummaryElements = BriefElements.Concat(new[] { Dc + "subject", Dc + "format", Dc + "relation", Dct + "modified", Dct + "abstract", Dct + "spatial" }).ToArray();
        private static readonly string[] Queryables = { "Title", "Subject", "Abstract", "AnyText", "Modified", "Identifier", "Type", "Format", "BoundingBox" };

        // MIMD element -> Dublin Core element of the record that an inserted MIMD record becomes.
        private static readonly Dictionary<string, XName> MimdToDublinCore = new Dictionary<string, XName>
        {
            { "title", Dc + "title" }, { "keyword", Dc + "subject" }, { "category", Dc + "subject" },
            { "description", Dct + "abstract" }, { "modifiedDateStamp", Dct + "modified" }, { "createdDateStamp", Dct + "created" },
            { "tableType", Dc + "format" }, { "vendor", Dc + "publisher" }, { "filePath", Dct + "references" }
        };

        private readonly List<XElement> _records;
        private readonly string _title;
        private HttpListener _listener;

        public CatalogServer(string dataFile)
        {
            XDocument data = XDocument.Load(dataFile);
            _title = (string)data.Root.Attribute("title") ?? Path.GetFileNameWithoutExtension(dataFile);
            _records = data.Descendants(Csw + "Record").ToList();
        }

        public int Port { get; private set; }

        /// <summary>
        /// http://127.0.0.1:port/ ; every operation is answered there.
        /// </summary>
        public string BaseUrl
        {
            get { return string.Format("http://127.0.0.1:{0}/", Port); }
        }

        /// <summary>
        /// Listens on 127.0.0.1 at the port, or at a free one when port is 0.
        /// </summary>
        public void Start(int port)
        {
            if (port == 0)
            {
                TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
                probe.Start();
                port = ((IPEndPoint)probe.LocalEndpoint).Port;
                probe.Stop();
            }
            Port = port;
            _listener = new HttpListener();
            _listener.Prefixes.Add(BaseUrl);
            _listener.Start();
            Thread thread = new Thread(Listen);
            thread.IsBackground = true;
            thread.Start(_listener);
        }

        public void Stop()
        {
            if (_listener != null)
            {
                _listener.Close();
                _listener = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        private void Listen(object state)
        {
            HttpListener listener = (HttpListener)state;
            while (true)
            {
                HttpListenerContext context;
                try
                {
                    context = listener.GetContext();
                }
                catch (Exception)
                {
                    return; // stopped
                }
                ThreadPool.QueueUserWorkItem(Serve, context);
            }
        }

        private void Serve(object state)
        {
            HttpListenerContext context = (HttpListenerContext)state;
            XElement answer;
            int status = 200;
            try
            {
                answer = Answer(context.Request);
            }
            catch (CswException x)
            {
                answer = ExceptionReport(x.Code, x.Locator, x.Message);
                status = 400;
            }
            catch (Exception x)
            {
                answer = ExceptionReport("NoApplicableCode", null, x.Message);
                status = 400;
            }

            MemoryStream body = new MemoryStream();
            XmlWriterSettings settings = new XmlWriterSettings { Encoding = new UTF8Encoding(false), Indent = true };
            using (XmlWriter writer = XmlWriter.Create(body, settings))
            {
                new XDocument(answer).Save(writer);
            }
            try
            {
                context.Response.StatusCode = status;
                context.Response.ContentType = "application/xml; charset=UTF-8";
                context.Response.ContentLength64 = body.Length;
                context.Response.OutputStream.Write(body.GetBuffer(), 0, (int)body.Length);
                context.Response.Close();
            }
            catch (Exception)
            {
                // the client went away
            }
        }

        private XElement Answer(HttpListenerRequest request)
        {
            string operation;
            string service;
            string version;
            XElement body = null;
            if (request.HttpMethod == "GET")
            {
                operation = request.QueryString["request"];
                service = request.QueryString["service"];
                version = request.QueryString["version"];
                if (string.IsNullOrEmpty(operation))
                    throw new CswException("MissingParameterValue", "request", "The request parameter is missing");
            }
            else if (request.HttpMethod == "POST")
            {
                body = XDocument.Load(request.InputStream).Root;
                operation = body.Name.LocalName;
                service = (string)body.Attribute("service");
                version = (string)body.Attribute("version");
            }
            else
            {
                throw new CswException("OperationNotSupported", "request", "HTTP " + request.HttpMethod + " is not served");
            }

            if (service != "CSW")
                throw new CswException(service == null ? "MissingParameterValue" : "InvalidParameterValue", "service", "service must be CSW");
            if (operation != "GetCapabilities" && version != "2.0.2")
                throw new CswException(version == null ? "MissingParameterValue" : "InvalidParameterValue", "version", "version must be 2.0.2");

            // DescribeRecord, GetDomain and Harvest, which CSW 2.0.2 defines, have no case here
            // and end in OperationNotSupported.
            switch (operation)
            {
                case "GetCapabilities":
                    return Capabilities();
                case "GetRecordById":
                    // Only a POST body is served for this and the operations below; a GET falls
                    // through to OperationNotSupported. CSW 2.0.2 also defines query-string GET
                    // requests for GetRecords and GetRecordById.
                    if (body != null)
                        return RecordsById(body.Elements(Csw + "Id").Select(e => e.Value), (string)body.Element(Csw + "ElementSetName"), (string)body.Attribute("outputSchema"));
                    break;
                case "GetRecords":
                    if (body != null)
                        return GetRecords(body);
                    break;
                case "Transaction":
                    if (body != null)
                        return Transaction(body);
                    break;
                case "InsertMIMDMetadata":
                    if (body != null)
                        return InsertMimd(body);
                    break;
            }
            throw new CswException("OperationNotSupported", "request", operation + " is not served by " + request.HttpMethod);
        }

        #region Operations

        private XElement Capabilities()
        {
            XElement getRecords = Operation("GetRecords", false,
                Parameter("resultType", "results"),
                Parameter("outputSchema", Csw.NamespaceName),
                Parameter("typeNames", "csw:Record"),
                Parameter("ElementSetName", "brief", "summary", "full"),
                Parameter("CONSTRAINTLANGUAGE", "FILTER"));
            getRecords.Add(new XElement(Ows + "Constraint", new XAttribute("name", "SupportedISOQueryables"),
                Queryables.Select(q => new XElement(Ows + "Value", q))));

            return Root(Csw + "Capabilities", new XAttribute("version", "2.0.2"),
                new XElement(Ows + "ServiceIdentification",
                    new XElement(Ows + "Title", _title),
                    new XElement(Ows + "Abstract", string.Format("{0} Dublin Core records", Count())),
                    new XElement(Ows + "ServiceType", "CSW"),
                    new XElement(Ows + "ServiceTypeVersion", "2.0.2")),
                new XElement(Ows + "ServiceProvider",
                    new XElement(Ows + "ProviderName", _title),
                    new XElement(Ows + "ProviderSite", new XAttribute(Xlink + "href", BaseUrl))),
                new XElement(Ows + "OperationsMetadata",
                    Operation("GetCapabilities", true),
                    getRecords,
                    Operation("GetRecordById", false,
                        Parameter("outputSchema", Csw.NamespaceName),
                        Parameter("ElementSetName", "brief", "summary", "full")),
                    Operation("Transaction", false),
                    Operation("LANVARIO.InsertMIMDMetadata", false, Parameter("targetSchema", Csw.NamespaceName)),
                    Parameter("service", "CSW"),
                    Parameter("version", "2.0.2")));
        }

        private XElement Operation(string name, bool get, params XElement[] parameters)
        {
            XElement http = new XElement(Ows + "HTTP");
            if (get)
                http.Add(new XElement(Ows + "Get", new XAttribute(Xlink + "href", BaseUrl)));
            http.Add(new XElement(Ows + "Post", new XAttribute(Xlink + "href", BaseUrl)));
            return new XElement(Ows + "Operation", new XAttribute("name", name), new XElement(Ows + "DCP", http), parameters);
        }

        private static XElement Parameter(string name, params string[] values)
        {
            return new XElement(Ows + "Parameter", new XAttribute("name", name), values.Select(v => new XElement(Ows + "Value", v)));
        }

        private XElement GetRecords(XElement request)
        {
            // The resultType attribute is never read, so hits and validate still return records.
            // In CSW 2.0.2, hits answers only the counts.
            CheckOutputSchema((string)request.Attribute("outputSchema"));
            int start = Number(request, "startPosition", 1, 1);
            int max = Number(request, "maxRecords", 10, 0);

            XElement query = request.Element(Csw + "Query");
            if (query == null)
                throw new CswException("MissingParameterValue", "Query", "GetRecords needs a csw:Query");
            CheckTypeNames(query);
            string elementSet = ElementSet((string)query.Element(Csw + "ElementSetName"));
            XElement filter = null;
            XElement constraint = query.Element(Csw + "Constraint");
            if (constraint != null)
            {
                filter = constraint.Element(Ogc + "Filter");
                // A csw:CqlText constraint, which CSW 2.0.2 allows beside ogc:Filter, is refused
                // in this stub.
                if (filter == null)
                    throw new CswException("InvalidParameterValue", "Constraint", "Only ogc:Filter constraints are supported");
            }

            List<XElement> matched;
            lock (_records)
            {
                matched = RecordFilter.Sort(_records.Where(r => filter == null || RecordFilter.Matches(filter, r)), query.Element(Ogc + "SortBy")).ToList();
            }
            int returned = Math.Max(0, Math.Min(max, matched.Count - start + 1));
            int next = start + returned > matched.Count ? 0 : start + returned;

            return Root(Csw + "GetRecordsResponse", new XAttribute("version", "2.0.2"),
                new XElement(Csw + "SearchStatus", new XAttribute("timestamp", DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ssZ"))),
                new XElement(Csw + "SearchResults",
                    new XAttribute("numberOfRecordsMatched", matched.Count),
                    new XAttribute("numberOfRecordsReturned", returned),
                    new XAttribute("nextRecord", next),
                    new XAttribute("elementSet", elementSet),
                    new XAttribute("recordSchema", Csw.NamespaceName),
                    matched.Skip(start - 1).Take(returned).Select(r => Shape(r, elementSet))));
        }

        private XElement RecordsById(IEnumerable<string> ids, string elementSet, string outputSchema)
        {
            elementSet = ElementSet(elementSet);
            CheckOutputSchema(outputSchema);
            List<string> wanted = ids.Select(i => i.Trim()).Where(i => i.Length > 0).ToList();
            if (wanted.Count == 0)
                throw new CswException("MissingParameterValue", "Id", "GetRecordById needs at least one id");

            lock (_records)
            {
                return Root(Csw + "GetRecordByIdResponse",
                    wanted.SelectMany(id => _records.Where(r => Identifier(r) == id)).Select(r => Shape(r, elementSet)).ToList());
            }
        }

        private XElement Transaction(XElement request)
        {
            int deleted = 0;
            foreach (XElement action in request.Elements())
            {
                // Insert and Update, which CSW 2.0.2 defines for Transaction, raise
                // OperationNotSupported in this stub; records can be added only through
                // InsertMIMDMetadata.
                if (action.Name != Csw + "Delete")
                    throw new CswException("OperationNotSupported", action.Name.LocalName, "Only Delete is served in a Transaction");
                XElement constraint = action.Element(Csw + "Constraint");
                XElement filter = constraint == null ? null : constraint.Element(Ogc + "Filter");
                if (filter == null)
                    throw new CswException("MissingParameterValue", "Constraint", "Delete needs a csw:Constraint with an ogc:Filter");
                lock (_records)
                {
                    deleted += _records.RemoveAll(r => RecordFilter.Matches(filter, r));
                }
            }
            return Root(Csw + "TransactionResponse", new XAttribute("version", "2.0.2"),
                new XElement(Csw + "TransactionSummary",
                    new XElement(Csw + "totalInserted", 0),
                    new XElement(Csw + "totalUpdated", 0),
                    new XElement(Csw + "totalDeleted", deleted)));
        }

        /// <summary>
        /// Stores the posted mimd:Metadata as a csw:Record and answers its identifier: the one it
        /// carries, or a new one when it has none or that one is taken.
        /// </summary>
        private XElement InsertMimd(XElement request)
        {
            string targetSchema = (string)request.Attribute("targetSchema");
            if (!string.IsNullOrEmpty(targetSchema) && targetSchema != Csw.NamespaceName)
                throw new CswException("InvalidParameterValue", "targetSchema", "Records are stored as " + Csw.NamespaceName);
            XElement metadata = request.Element(Mimd + "Metadata");
            if (metadata == null)
                throw new CswException("MissingParameterValue", "Metadata", "InsertMIMDMetadata needs a mimd:Metadata record");

            XElement record = new XElement(Csw + "Record", new XElement(Dc + "type", "dataset"));
            foreach (XElement field in metadata.Elements())
            {
                XName name;
                if (MimdToDublinCore.TryGetValue(field.Name.LocalName, out name) && field.Value.Trim().Length > 0)
                    record.Add(new XElement(name, field.Value.Trim()));
            }
            XElement box = metadata.Element(Mimd + "boundingBox");
            if (box != null)
            {
                string[] corners = { "westBoundLongitude", "southBoundLatitude", "eastBoundLongitude", "northBoundLatitude" };
                string[] v = corners.Select(c => ((string)box.Element(Mimd + c) ?? "").Trim()).ToArray();
                record.Add(new XElement(Ows + "BoundingBox", new XAttribute("crs", "EPSG:4326"),
                    new XElement(Ows + "LowerCorner", v[0] + " " + v[1]),
                    new XElement(Ows + "UpperCorner", v[2] + " " + v[3])));
            }

            string id;
            lock (_records)
            {
                id = ((string)metadata.Element(Mimd + "identifier") ?? "").Trim();
                if (id.Length == 0 || _records.Any(r => Identifier(r) == id))
                    id = Guid.NewGuid().ToString();
                record.AddFirst(new XElement(Dc + "identifier", id));
                _records.Add(record);
            }
            return new XElement(Mimd + "InsertMIMDMetadataResponse", new XAttribute(XNamespace.Xmlns + "mimd", Mimd),
                new XElement(Mimd + "RecordIdentifier", id));
        }

        #endregion

        #region Helpers

        private int Count()
        {
            lock (_records)
            {
                return _records.Count;
            }
        }

        private static string Identifier(XElement record)
        {
            return ((string)record.Element(Dc + "identifier") ?? "").Trim();
        }

        /// <summary>
        /// The record in the element set's form (CSW 2.0.2 §10.2.4), a stand-alone element that
        /// declares the four namespaces a record uses (csw, dc, dct, ows).
        /// </summary>
        private static XElement Shape(XElement record, string elementSet)
        {
            XName[] kept = elementSet == "brief" ? BriefElements : elementSet == "summary" ? SummaryElements : null;
            XName name = elementSet == "brief" ? Csw + "BriefRecord" : elementSet == "summary" ? Csw + "SummaryRecord" : Csw + "Record";
            return new XElement(name, Declarations().Take(4), record.Elements().Where(e => kept == null || kept.Contains(e.Name)));
        }

        private static XElement Root(XName name, params object[] content)
        {
            return new XElement(name, Declarations(), content);
        }

        private static XAttribute[] Declarations()
        {
            return new[]
            {
                new XAttribute(XNamespace.Xmlns + "csw", Csw), new XAttribute(XNamespace.Xmlns + "dc", Dc),
                new XAttribute(XNamespace.Xmlns + "dct", Dct), new XAttribute(XNamespace.Xmlns + "ows", Ows),
                new XAttribute(XNamespace.Xmlns + "ogc", Ogc), new XAttribute(XNamespace.Xmlns + "xlink", Xlink)
            };
        }

        private static XElement ExceptionReport(string code, string locator, string text)
        {
            return new XElement(Ows + "ExceptionReport", new XAttribute(XNamespace.Xmlns + "ows", Ows), new XAttribute("version", "1.0.0"),
                new XElement(Ows + "Exception", new XAttribute("exceptionCode", code),
                    locator == null ? null : new XAttribute("locator", locator),
                    new XElement(Ows + "ExceptionText", text)));
        }

        private static string ElementSet(string value)
        {
            string set = string.IsNullOrEmpty(value) ? "summary" : value.Trim();
            if (set != "brief" && set != "summary" && set != "full")
                throw new CswException("InvalidParameterValue", "ElementSetName", "ElementSetName must be brief, summary or full");
            return set;
        }

        private static void CheckOutputSchema(string outputSchema)
        {
            if (!string.IsNullOrEmpty(outputSchema) && outputSchema != Csw.NamespaceName)
                throw new CswException("InvalidParameterValue", "outputSchema", "Unsupported outputSchema " + outputSchema);
        }

        // typeNames are QNames; a prefix that is declared must stand for the CSW namespace.
        private static void CheckTypeNames(XElement query)
        {
            string typeNames = (string)query.Attribute("typeNames");
            if (string.IsNullOrEmpty(typeNames))
                throw new CswException("MissingParameterValue", "typeNames", "csw:Query needs typeNames");
            foreach (string typeName in typeNames.Split(new[] { ' ', ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int colon = typeName.IndexOf(':');
                XNamespace ns = colon < 0 ? query.GetDefaultNamespace() : query.GetNamespaceOfPrefix(typeName.Substring(0, colon));
                if (typeName.Substring(colon + 1) != "Record" || (ns != null && ns != Csw && ns != XNamespace.None))
                    throw new CswException("InvalidParameterValue", "typeNames", "Unsupported typeName " + typeName);
            }
        }

        private static int Number(XElement request, string attribute, int fallback, int minimum)
        {
            string text = (string)request.Attribute(attribute);
            int value;
            if (text == null)
                return fallback;
            if (!int.TryParse(text, out value) || value < minimum)
                throw new CswException("InvalidParameterValue", attribute, attribute + " must be a whole number of at least " + minimum);
            return value;
        }

        #endregion
    }

    /// <summary>
    /// An error answered as an ows:ExceptionReport.
    /// </summary>
    internal class CswException : Exception
    {
        public CswException(string code, string locator, string message)
            : base(message)
        {
            Code = code;
            Locator = locator;
        }

        public string Code { get; private set; }

        public string Locator { get; private set; }
    }
}
