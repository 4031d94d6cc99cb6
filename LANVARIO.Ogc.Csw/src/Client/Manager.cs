using System.IO;
using System.Net;
using System.Xml;
using LANVARIO.Ogc.Filter;
using LANVARIO.Ogc.Ows.Client;

namespace LANVARIO.Ogc.Csw.Client
{
    /// <summary>
    /// The transaction operations of a CSW 2.0.2 catalog (CSW-T), sent through the Discovery's
    /// service as it is at the time of each call.
    /// </summary>
    public class Manager
    {
        private Discovery m_discovery;

        public Manager(Discovery discovery)
        {
            m_discovery = discovery;
        }

        /// <summary>
        /// Deletes the records that match any of the filters in one csw:Transaction, one
        /// csw:Delete for each filter, and returns the number of records deleted. Only POST of the
        /// XML request is offered.
        /// </summary>
        public int DeleteByFilter(ProtocolMethod method, params IFilter[] filters)
        {
            MemoryStream body = new MemoryStream();
            using (XmlWriter w = Discovery.CreateWriter(body))
            {
                w.WriteStartElement("csw", "Transaction", Discovery.CswNamespace);
                w.WriteAttributeString("xmlns", "ogc", null, Discovery.OgcNamespace);
                Discovery.WriteServiceAttributes(w);
                foreach (IFilter filter in filters)
                {
                    w.WriteStartElement("Delete", Discovery.CswNamespace);
                    w.WriteAttributeString("typeName", "csw:Record");
                    Discovery.WriteConstraint(filter, w);
                    w.WriteEndElement();
                }
                w.WriteEndElement();
            }
            using (WebResponse response = m_discovery.Send("Transaction", null, body))
            {
                return new TransactionResponse(response).TotalDeleted;
            }
        }
    }
}
