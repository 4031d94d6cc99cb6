/*
 * Turns the XML answers of a CSW catalog into objects. Each response class checks the root element
 * through CswResponse.Expect and then reads its own parts. GetRecords and GetRecordById answers
 * hand their record elements to CswResponse.ReadRecords, which copies each one into an XmlRecord
 * that stands alone. TransactionResponse reads only the deleted count.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Xml;
using System.Xml.XPath;
using LANVARIO.Ogc.Ows.Client;

namespace LANVARIO.Ogc.Csw.Client
{
    /// <summary>
    /// The answer to GetRecords: the csw:SearchResults element and its records.
    /// </summary>
    public class GetRecordsResponse : AbstractResponse
    {
        private CswSearchResults m_searchResults;

        public GetRecordsResponse(WebResponse webResponse)
            :
                base(webResponse) {}

        public CswSearchResults SearchResults
        {
            get { return m_searchResults; }
        }

        protected override void ParseResults(IXPathNavigable element)
        {
            // Expect throws unless the root is csw:GetRecordsResponse. The indexer gives the first
            // child element with that local name and namespace, or null, so a missing
            // csw:SearchResults is reported here.
            XmlElement results = CswResponse.Expect((XmlElement)element, "GetRecordsResponse")["SearchResults", Discovery.CswNamespace];
            if (results == null)
                throw new OwsException("csw:SearchResults");
            m_searchResults = new CswSearchResults(results);
        }
    }

    /// <summary>
    /// The counts of a csw:SearchResults element and the records it holds. NextRecord is 0 after
    /// the last page.
    /// </summary>
    public class CswSearchResults
    {
        private int m_numberOfRecordsMatched;
        private int m_numberOfRecordsReturned;
        private int m_nextRecord;
        private ReadOnlyCollection<AbstractRecord> m_records;

        internal CswSearchResults(XmlElement results)
        {
            // GetAttribute returns an empty string for a missing attribute, and XmlConvert.ToInt32
            // throws on that. So both count attributes must be present and numeric.
            m_numberOfRecordsMatched = XmlConvert.ToInt32(results.GetAttribute("numberOfRecordsMatched"));
            m_numberOfRecordsReturned = XmlConvert.ToInt32(results.GetAttribute("numberOfRecordsReturned"));
            string nextRecord = results.GetAttribute("nextRecord");
            // An absent nextRecord is read as 0, the same value a server sends after the last
            // page.
            m_nextRecord = nextRecord.Length == 0 ? 0 : XmlConvert.ToInt32(nextRecord);
            m_records = CswResponse.ReadRecords(results);
        }

        public int NumberOfRecordsMatched
        {
            get { return m_numberOfRecordsMatched; }
        }

        public int NumberOfRecordsReturned
        {
            get { return m_numberOfRecordsReturned; }
        }

        public int NextRecord
        {
            get { return m_nextRecord; }
        }

        public ReadOnlyCollection<AbstractRecord> Records
        {
            get { return m_records; }
        }
    }

    /// <summary>
    /// The answer to GetRecordById: the records found, none when no identifier matched.
    /// </summary>
    public class GetRecordByIdResponse : AbstractResponse
    {
        private ReadOnlyCollection<AbstractRecord> m_records;

        public GetRecordByIdResponse(WebResponse webResponse)
            :
                base(webResponse) {}

        public ReadOnlyCollection<AbstractRecord> Records
        {
            get { return m_records; }
        }

        protected override void ParseResults(IXPathNavigable element)
        {
            // In this answer the records are direct children of the root, with no wrapper element
            // between.
            m_records = CswResponse.ReadRecords(CswResponse.Expect((XmlElement)element, "GetRecordByIdResponse"));
        }
    }

    /// <summary>
    /// The csw:TransactionSummary of a transaction's answer.
    /// </summary>
    internal class TransactionResponse : AbstractResponse
    {
        private int m_totalDeleted;

        public TransactionResponse(WebResponse webResponse)
            :
                base(webResponse) {}

        public int TotalDeleted
        {
            get { return m_totalDeleted; }
        }

        protected override void ParseResults(IXPathNavigable element)
        {
            XmlElement summary = CswResponse.Expect((XmlElement)element, "TransactionResponse")["TransactionSummary", Discovery.CswNamespace];
            // A missing summary or totalDeleted gives 0 and does not throw. Text that is present
            // but not a number still throws.
            XmlElement deleted = summary == null ? null : summary["totalDeleted", Discovery.CswNamespace];
            // Trim removes whitespace around the number, so a value such as " 3 " reads as 3.
            m_totalDeleted = deleted == null ? 0 : XmlConvert.ToInt32(deleted.InnerText.Trim());
        }
    }

    /// <summary>
    /// A catalog record as the server sent it.
    /// </summary>
    public abstract class AbstractRecord
    {
        /// <summary>
        /// The record as a stand-alone XML document whose root is the record element, with every
        /// namespace declaration in scope at the record kept.
        /// </summary>
        public abstract string RawValue { get; }
    }

    internal class XmlRecord : AbstractRecord
    {
        private string m_rawValue;

        internal XmlRecord(XmlElement record)
        {
            XmlDocument doc = new XmlDocument();
            // ImportNode with deep true copies the record and all its descendants into the new
            // document. AppendChild makes the copy the document's root.
            XmlElement root = (XmlElement)doc.AppendChild(doc.ImportNode(record, true));
            // Declarations made on ancestors, such as the response root, would be lost with the
            // copy. Prefixes used only in attribute values or text would then have no binding, so
            // every declaration in scope is written onto the new root.
            foreach (KeyValuePair<string, string> ns in record.CreateNavigator().GetNamespacesInScope(XmlNamespaceScope.ExcludeXml))
            {
                // An empty key is the default namespace, so it becomes the plain "xmlns"
                // attribute.
                string name = ns.Key.Length == 0 ? "xmlns" : "xmlns:" + ns.Key;
                // An empty URI, an undeclared default, is skipped. A declaration the record
                // already carries is not added twice.
                if (ns.Value.Length > 0 && !root.HasAttribute(name))
                    root.SetAttributeNode(doc.CreateAttribute(name, "http://www.w3.org/2000/xmlns/")).Value = ns.Value;
            }
            m_rawValue = doc.OuterXml;
        }

        public override string RawValue
        {
            get { return m_rawValue; }
        }
    }

    internal static class CswResponse
    {
        /// <summary>
        /// Throws when the answer is not the CSW element expected.
        /// </summary>
        internal static XmlElement Expect(XmlElement root, string localName)
        {
            // Both the local name and the namespace must match, so an ows:ExceptionReport or an
            // element with the right name in another namespace is rejected. The message uses the
            // prefixed name as received.
            if (root.LocalName != localName || root.NamespaceURI != Discovery.CswNamespace)
                throw new OwsException("csw:" + localName + " expected, " + root.Name + " received");
            return root;
        }

        /// <summary>
        /// One record for each child element, in document order.
        /// </summary>
        internal static ReadOnlyCollection<AbstractRecord> ReadRecords(XmlElement parent)
        {
            List<AbstractRecord> records = new List<AbstractRecord>();
            foreach (XmlNode node in parent.ChildNodes)
            {
                // Only elements become records. Whitespace text and comments between them are
                // skipped.
                if (node.NodeType == XmlNodeType.Element)
                    records.Add(new XmlRecord((XmlElement)node));
            }
            return records.AsReadOnly();
        }
    }
}
