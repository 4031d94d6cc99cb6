/*
 * Stores the identification of a service. Repeatable texts go into private lists that only the Add
 * methods fill, and callers see them only as read-only views. Single values are plain settable
 * properties. Titles and abstracts skip null, while keywords and versions are added as given.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace LANVARIO.Ogc.Ows.Client
{
    /// <summary>
    /// The ows:ServiceIdentification section: what the service is and on which terms it is
    /// offered. Titles, abstracts and keywords keep document order.
    /// </summary>
    public class ServiceIdentification
    {
        private List<string> m_titles = new List<string>();
        private List<string> m_abstracts = new List<string>();
        private List<string> m_keywords = new List<string>();
        private List<string> m_serviceTypeVersions = new List<string>();
        private string m_serviceType;
        private string m_fees;
        private string m_accessConstraints;

        /// <summary>
        /// AsReadOnly wraps the live list rather than copying it, so a view taken earlier also
        /// shows later additions.
        /// </summary>
        public ReadOnlyCollection<string> Titles { get { return m_titles.AsReadOnly(); } }
        public ReadOnlyCollection<string> Abstracts { get { return m_abstracts.AsReadOnly(); } }
        public ReadOnlyCollection<string> Keywords { get { return m_keywords.AsReadOnly(); } }
        public ReadOnlyCollection<string> ServiceTypeVersions { get { return m_serviceTypeVersions.AsReadOnly(); } }

        public string ServiceType { get { return m_serviceType; } set { m_serviceType = value; } }
        public string Fees { get { return m_fees; } set { m_fees = value; } }
        public string AccessConstraints { get { return m_accessConstraints; } set { m_accessConstraints = value; } }

        public void AddTitle(string title)
        {
            // A null title is dropped, so Titles holds no null entries.
            if (title != null) m_titles.Add(title);
        }

        public void AddAbstract(string text)
        {
            if (text != null) m_abstracts.Add(text);
        }

        public void AddKeyword(string keyword)
        {
            // No null check here, so a null keyword is stored as is.
            m_keywords.Add(keyword);
        }

        /// <summary>
        /// Adds the versions of the service type that the service supports.
        /// </summary>
        public void AddServiceTypeVersionRange(IEnumerable<string> versions)
        {
            // The order of versions is kept and duplicates are not removed. A null sequence makes
            // AddRange throw ArgumentNullException.
            m_serviceTypeVersions.AddRange(versions);
        }
    }
}
