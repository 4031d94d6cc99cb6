using System.Collections.Generic;
using System.Collections.ObjectModel;
using LANVARIO.Ogc.Filter;

namespace LANVARIO.Ogc.Csw.Client
{
    /// <summary>
    /// The parts of a CSW GetRecords request. Made by Discovery.CreateGetRecordsRequest with
    /// defaults that are usable as they are: csw:Record, the CSW 2.0.2 output schema, the summary
    /// element set and the first ten records.
    /// </summary>
    public class GetRecordsRequest
    {
        #region Fields

        private ElementSetType m_elementSetName = ElementSetType.Standard;
        private Collection<string> m_typeNames = new Collection<string> { "csw:Record" };
        private string m_outputSchema = Discovery.CswNamespace;
        private IFilter m_filterConstraint;
        private ConstraintLanguage m_constraintLanguage = ConstraintLanguage.FilterEncoding;
        private int m_startPosition = 1;
        private int m_maxRecords = 10;
        private Collection<SortProperty> m_sortBy;
        private NamespaceDictionary m_namespaces = new NamespaceDictionary();

        #endregion

        internal GetRecordsRequest() {}

        #region Properties

        public ElementSetType ElementSetName
        {
            get { return m_elementSetName; }
            set { m_elementSetName = value; }
        }

        /// <summary>
        /// Qualified names of the record types queried; their prefixes are declared by the
        /// request itself (csw) or through Namespaces.
        /// </summary>
        public Collection<string> TypeNames
        {
            get { return m_typeNames; }
            set { m_typeNames = value; }
        }

        public string OutputSchema
        {
            get { return m_outputSchema; }
            set { m_outputSchema = value; }
        }

        /// <summary>
        /// The query's constraint; null asks for every record.
        /// </summary>
        public IFilter FilterConstraint
        {
            get { return m_filterConstraint; }
            set { m_filterConstraint = value; }
        }

        public ConstraintLanguage ConstraintLanguageValue
        {
            get { return m_constraintLanguage; }
            set { m_constraintLanguage = value; }
        }

        /// <summary>
        /// Position of the first record asked for; the first record is 1.
        /// </summary>
        public int StartPosition
        {
            get { return m_startPosition; }
            set { m_startPosition = value; }
        }

        public int MaxRecords
        {
            get { return m_maxRecords; }
            set { m_maxRecords = value; }
        }

        public Collection<SortProperty> SortBy
        {
            get { return m_sortBy; }
            set { m_sortBy = value; }
        }

        /// <summary>
        /// Prefixes declared on the request, for the type names and property names that use them.
        /// </summary>
        public NamespaceDictionary Namespaces
        {
            get { return m_namespaces; }
        }

        #endregion
    }

    /// <summary>
    /// One ogc:SortProperty of a query: records are sorted on the property in ascending order.
    /// </summary>
    public class SortProperty
    {
        private string m_propertyName;

        public SortProperty(string propertyName)
        {
            m_propertyName = propertyName;
        }

        public string PropertyName
        {
            get { return m_propertyName; }
        }
    }

    /// <summary>
    /// Namespace prefixes and their URIs. A prefix can be added once; adding it again throws.
    /// </summary>
    public class NamespaceDictionary : Dictionary<string, string>
    {
        public void AddNamespace(string prefix, string uri)
        {
            Add(prefix, uri);
        }
    }
}
