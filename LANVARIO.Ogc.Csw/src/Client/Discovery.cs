using System.Diagnostics;
using System.IO;
using System.Net;
using System.Xml;
using LANVARIO.Ogc.Csw.Client.TeltaTroCSW;
using LANVARIO.Ogc.Filter;

namespace LANVARIO.Ogc.Csw.Client
{
    /// <summary>
    /// The discovery operations of a CSW 2.0.2 catalog: GetRecords, GetRecordById and the vendor
    /// operation LANVARIO.InsertMIMDMetadata. Each request is an XML document posted to the Post
    /// address that the capabilities give for its operation; the call blocks until the answer is
    /// read. An exception report or a failed request throws with a readable message.
    /// </summary>
    public class Discovery
    {
        internal const string CswNamespace = "http://www.opengis.net/cat/csw/2.0.2";
        internal const string OgcNamespace = "http://www.opengis.net/ogc";

        #region Fields

        private OGC_Service m_service;
        private bool m_debugMode;

        #endregion

        #region Constructors

        public Discovery() {}

        public Discovery(OGC_Service service)
        {
            m_service = service;
        }

        #endregion

        #region Properties

        public OGC_Service Service
        {
            get { return m_service; }
            set { m_service = value; }
        }

        /// <summary>
        /// When set, each request's address and XML are written to the trace listeners.
        /// </summary>
        public bool DebugMode
        {
            get { return m_debugMode; }
            set { m_debugMode = value; }
        }

        #endregion

        #region Operations

        public GetRecordsRequest CreateGetRecordsRequest()
        {
            return new GetRecordsRequest();
        }

        public GetRecordsResponse GetRecords(GetRecordsRequest request)
        {
            MemoryStream body = new MemoryStream();
            using (XmlWriter w = CreateWriter(body))
            {
                WriteGetRecords(request, w);
            }
            using (WebResponse response = Send("GetRecords", null, body))
            {
                return new GetRecordsResponse(response);
            }
        }

        /// <summary>
        /// Asks for the records with the given identifiers; without an output schema the server's
        /// default one is used.
        /// </summary>
        public GetRecordByIdResponse GetRecordById(ElementSetType elementSet, string outputSchema, string[] ids)
        {
            MemoryStream body = new MemoryStream();
            using (XmlWriter w = CreateWriter(body))
            {
                w.WriteStartElement("csw", "GetRecordById", CswNamespace);
                WriteServiceAttributes(w);
                if (!string.IsNullOrEmpty(outputSchema))
                    w.WriteAttributeString("outputSchema", outputSchema);
                foreach (string id in ids)
                    w.WriteElementString("Id", CswNamespace, id);
                w.WriteElementString("ElementSetName", CswNamespace, elementSet.ToString());
                w.WriteEndElement();
            }
            using (WebResponse response = Send("GetRecordById", null, body))
            {
                return new GetRecordByIdResponse(response);
            }
        }

        /// <summary>
        /// Posts the MIMD record and the schema to store it as; the answer gives the new record's
        /// identifier.
        /// </summary>
        public InsertMIMDResponse InsertMIMD(InsertMIMDRequest request)
        {
            MemoryStream body = new MemoryStream();
            using (XmlWriter w = CreateWriter(body))
            {
                w.WriteStartElement("mimd", "InsertMIMDMetadata", InsertMIMDRequest.MimdNamespace);
                WriteServiceAttributes(w);
                if (!string.IsNullOrEmpty(request.TargetSchema))
                    w.WriteAttributeString("targetSchema", request.TargetSchema);
                using (XmlReader metadata = XmlReader.Create(new StringReader(request.MimdMetadata)))
                {
                    metadata.MoveToContent();
                    w.WriteNode(metadata, true);
                }
                w.WriteEndElement();
            }
            using (WebResponse response = Send(InsertMIMDRequest.OperationName, request.Url, body))
            {
                return new InsertMIMDResponse(response);
            }
        }

        #endregion

        #region Request writing

        /// <summary>
        /// A writer of a request's XML into body, in UTF-8 without a byte order mark.
        /// </summary>
        internal static XmlWriter CreateWriter(MemoryStream body)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Encoding = new System.Text.UTF8Encoding(false);
            return XmlWriter.Create(body, settings);
        }

        /// <summary>
        /// Posts the written request to the operation's Post address (or to fallbackUrl, or the
        /// service's address, when the capabilities give none) with the request timeout, and
        /// returns the answer.
        /// </summary>
        internal WebResponse Send(string operationName, string fallbackUrl, MemoryStream body)
        {
            string url = m_service.PostUrl(operationName, fallbackUrl);
            if (m_debugMode)
            {
                Trace.WriteLine("POST " + url);
                Trace.WriteLine(new System.Text.UTF8Encoding(false).GetString(body.ToArray()));
            }

            OperationTimeouts timeouts = m_service.Timeouts;
            HttpWebRequest request = OGC_Service.CreateRequest(url, timeouts == null ? null : timeouts.RequestTimeout);
            request.Method = "POST";
            request.ContentType = "application/xml; charset=utf-8";
            request.ContentLength = body.Length;
            using (Stream stream = request.GetRequestStream())
            {
                body.WriteTo(stream);
            }
            return OGC_Service.GetResponse(request);
        }

        internal static void WriteServiceAttributes(XmlWriter w)
        {
            w.WriteAttributeString("service", "CSW");
            w.WriteAttributeString("version", "2.0.2");
        }

        /// <summary>
        /// csw:Constraint holding the filter as ogc:Filter (Filter Encoding 1.1).
        /// </summary>
        internal static void WriteConstraint(IFilter filter, XmlWriter w)
        {
            w.WriteStartElement("Constraint", CswNamespace);
            w.WriteAttributeString("version", "1.1.0");
            w.WriteStartElement("ogc", "Filter", OgcNamespace);
            FilterWriter.Write(filter, w);
            w.WriteEndElement();
            w.WriteEndElement();
        }

        private static void WriteGetRecords(GetRecordsRequest request, XmlWriter w)
        {
            w.WriteStartElement("csw", "GetRecords", CswNamespace);
            w.WriteAttributeString("xmlns", "ogc", null, OgcNamespace);
            foreach (System.Collections.Generic.KeyValuePair<string, string> ns in request.Namespaces)
            {
                if (!(ns.Key == "csw" && ns.Value == CswNamespace) && !(ns.Key == "ogc" && ns.Value == OgcNamespace))
                    w.WriteAttributeString("xmlns", ns.Key, null, ns.Value);
            }
            WriteServiceAttributes(w);
            w.WriteAttributeString("resultType", "results");
            w.WriteAttributeString("startPosition", XmlConvert.ToString(request.StartPosition));
            w.WriteAttributeString("maxRecords", XmlConvert.ToString(request.MaxRecords));
            if (!string.IsNullOrEmpty(request.OutputSchema))
                w.WriteAttributeString("outputSchema", request.OutputSchema);

            w.WriteStartElement("Query", CswNamespace);
            w.WriteAttributeString("typeNames", string.Join(" ", request.TypeNames));
            w.WriteElementString("ElementSetName", CswNamespace, request.ElementSetName.ToString());
            if (request.FilterConstraint != null)
                WriteConstraint(request.FilterConstraint, w);
            if (request.SortBy != null && request.SortBy.Count > 0)
            {
                w.WriteStartElement("SortBy", OgcNamespace);
                foreach (SortProperty sort in request.SortBy)
                {
                    w.WriteStartElement("SortProperty", OgcNamespace);
                    w.WriteElementString("PropertyName", OgcNamespace, sort.PropertyName);
                    w.WriteElementString("SortOrder", OgcNamespace, "ASC");
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            w.WriteEndElement();
            w.WriteEndElement();
        }

        #endregion
    }
}
