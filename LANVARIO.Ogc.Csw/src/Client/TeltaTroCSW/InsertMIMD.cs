using System.Net;
using System.Xml;
using System.Xml.XPath;
using LANVARIO.Ogc.Ows.Client;

namespace LANVARIO.Ogc.Csw.Client.TeltaTroCSW
{
    /// <summary>
    /// The vendor operation LANVARIO.InsertMIMDMetadata: a MIMD record (mimd:Metadata) to be
    /// stored in the catalog as the target schema.
    /// </summary>
    public class InsertMIMDRequest
    {
        internal const string OperationName = "LANVARIO.InsertMIMDMetadata";
        internal const string MimdNamespace = "http://www.lanvario.com/teltatro/metadata/1.0";

        private string m_url;

        /// <summary>
        /// The service's address, used when its capabilities give no Post address for the
        /// operation.
        /// </summary>
        public InsertMIMDRequest(string url)
        {
            m_url = url;
        }

        public string Url
        {
            get { return m_url; }
        }

        /// <summary>
        /// The MIMD record as XML text.
        /// </summary>
        public string MimdMetadata { get; set; }

        /// <summary>
        /// The output schema the record is stored as; none leaves the choice to the server.
        /// </summary>
        public string TargetSchema { get; set; }
    }

    /// <summary>
    /// The answer to InsertMIMD: the identifier of the record stored.
    /// </summary>
    public class InsertMIMDResponse : AbstractResponse
    {
        private string m_recordIdentifier;

        public InsertMIMDResponse(WebResponse webResponse)
            :
                base(webResponse) {}

        public string RecordIdentifier
        {
            get { return m_recordIdentifier; }
        }

        protected override void ParseResults(IXPathNavigable element)
        {
            XmlElement root = (XmlElement)element;
            if (root.LocalName != "InsertMIMDMetadataResponse" || root.NamespaceURI != InsertMIMDRequest.MimdNamespace)
                throw new OwsException("mimd:InsertMIMDMetadataResponse expected, " + root.Name + " received");
            XmlElement id = root["RecordIdentifier", InsertMIMDRequest.MimdNamespace];
            m_recordIdentifier = id == null ? null : id.InnerText.Trim();
        }
    }
}
