using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.XPath;

namespace LANVARIO.Ogc.Ows.Client
{
    /// <summary>
    /// Base of the responses of an OGC web service. The constructor reads the answer's XML; an
    /// ows:ExceptionReport becomes an OwsException carrying the server's texts, any other document
    /// is handed to ParseResults with its root element.
    /// </summary>
    public abstract class AbstractResponse : IResponse
    {
        private WebResponse m_webResponse;

        protected AbstractResponse() { }

        protected AbstractResponse(WebResponse webResponse)
        {
            m_webResponse = webResponse;

            XmlDocument doc = new XmlDocument();
            using (Stream stream = webResponse.GetResponseStream())
            {
                doc.Load(stream);
            }

            XmlElement root = doc.DocumentElement;
            if (root.LocalName == "ExceptionReport")
            {
                throw new OwsException(GetExceptionText(root));
            }
            ParseResults(root);
        }

        public WebResponse WebResponse
        {
            get { return m_webResponse; }
        }

        /// <summary>
        /// Reads the sections of the answer; the root element is passed.
        /// </summary>
        protected virtual void ParseResults(IXPathNavigable element) { }

        /// <summary>
        /// Returns the first child of parent named by an "ows:" prefixed name, or null.
        /// </summary>
        protected static IXPathNavigable FindChild(IXPathNavigable parent, string prefixedName)
        {
            return parent.CreateNavigator().SelectSingleNode(prefixedName, new Common().Namespaces);
        }

        /// <summary>
        /// The ExceptionText of every Exception, one a line; an Exception without text gives its
        /// exceptionCode and locator.
        /// </summary>
        private static string GetExceptionText(XmlElement report)
        {
            StringBuilder text = new StringBuilder();
            foreach (XmlNode node in report.ChildNodes)
            {
                XmlElement exception = node as XmlElement;
                if (exception == null || exception.LocalName != "Exception")
                    continue;

                string message = null;
                foreach (XmlNode child in exception.ChildNodes)
                {
                    if (child.LocalName == "ExceptionText")
                        message = message == null ? child.InnerText : message + " " + child.InnerText;
                }
                if (message == null)
                    message = (exception.GetAttribute("exceptionCode") + " " + exception.GetAttribute("locator")).Trim();

                if (text.Length > 0)
                    text.AppendLine();
                text.Append(message);
            }
            return text.ToString();
        }
    }

    /// <summary>
    /// An error reported by an OGC web service, or an answer that does not follow the schema.
    /// </summary>
    public class OwsException : System.Exception
    {
        public OwsException() { }

        public OwsException(string message) : base(message) { }
    }

    /// <summary>
    /// What the OWS common parsers share: the resolver binding the "ows" prefix.
    /// </summary>
    public class Common
    {
        private XmlNamespaceManager m_namespaces;

        public Common()
        {
            m_namespaces = new XmlNamespaceManager(new NameTable());
            m_namespaces.AddNamespace("ows", "http://www.opengis.net/ows");
        }

        public XmlNamespaceManager Namespaces
        {
            get { return m_namespaces; }
        }
    }

    /// <summary>
    /// Small readers of child element texts and attributes.
    /// </summary>
    public static class XmlUtilities
    {
        /// <summary>
        /// The text of the first child element with the given name, or null if there is none.
        /// </summary>
        public static string GetChildString(XPathNavigator parent, string localName, string ns)
        {
            XPathNodeIterator children = parent.SelectChildren(localName, ns);
            return children.MoveNext() ? children.Current.Value : null;
        }

        /// <summary>
        /// The texts of all child elements with the given name, in document order; trim trims
        /// each text, and skipEmpty leaves out the empty ones.
        /// </summary>
        public static string[] GetChildStrings(XPathNavigator parent, string localName, string ns, bool trim, bool skipEmpty)
        {
            System.Collections.Generic.List<string> values = new System.Collections.Generic.List<string>();
            foreach (XPathNavigator child in parent.SelectChildren(localName, ns))
            {
                string value = trim ? child.Value.Trim() : child.Value;
                if (!skipEmpty || value.Length > 0)
                    values.Add(value);
            }
            return values.ToArray();
        }

        /// <summary>
        /// The value of the attribute with the given name and no namespace, or null if absent.
        /// </summary>
        public static string GetAttributeString(XPathNavigator element, string name)
        {
            XPathNavigator attribute = element.Clone();
            return attribute.MoveToAttribute(name, string.Empty) ? attribute.Value : null;
        }
    }
}
