/*
 * Models the operations metadata of an OWS capabilities document on the client side.
 * OperationsMetadata holds Operation objects, and each Operation has an HttpDcp with separate Get
 * and Post lists of HttpRequest. Parameters and constraints can sit at three levels: service,
 * operation and single request. Each one is a NamedWithValues, a name with any number of allowed
 * values. Public readers get read-only wrappers, while code in the same assembly fills the lists
 * through the internal ...Internal properties and AddValue.
 */
#region using

using System.Collections.Generic;
using System.ComponentModel;

#endregion

namespace LANVARIO.Ogc.Ows.Client
{
    #region NamedWithValues

    /// <summary>
    /// Named value with possibly multiple allowed values
    /// </summary>
    [DefaultProperty("Name")]
    public class NamedWithValues
    {
        #region Fields

        /// <summary>
        /// Stays null until in-assembly code sets Name through the internal setter, so ToString can
        /// return null.
        /// </summary>
        private string m_name;

        #endregion

        #region Properties

        public string Name
        {
            get { return m_name; }
            internal set { m_name = value; }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<string> Values
        {
            // Builds a new wrapper on each get. The wrapper does not copy m_values, so values
            // added later through AddValue also show up in a wrapper obtained earlier.
            get { return new System.Collections.ObjectModel.ReadOnlyCollection<string>(m_values); }
        }

        /// <summary>
        /// Created with the object, so Values is never null, only empty.
        /// </summary>
        private List<string> m_values = new List<string>();

        #endregion

        #region Methods

        /// <summary>
        /// No null or duplicate check is made: adding "a" twice gives Values of ["a", "a"], in call
        /// order.
        /// </summary>
        internal void AddValue(string value)
        {
            m_values.Add(value);
        }

        public override string ToString()
        {
            return m_name;
        }

        #endregion
    }

    #endregion NamedWithValues

    #region Operation

    /// <summary>
    /// Contains Operation Metadata
    /// </summary>
    [DefaultProperty("Name")]
    public class Operation
    {
        /// <summary>
        /// Unlike NamedWithValues, Name and Http have public setters, so any caller can change them
        /// after parsing.
        /// </summary>
        public Operation() { }
        private string m_name;
        /// <summary>
        /// (required)
        /// </summary>
        public string Name
        {
            get { return m_name; }
            set { m_name = value; }
        }

        /// <summary>
        /// Starts as an empty HttpDcp, so Http is non-null until someone assigns null.
        /// </summary>
        private HttpDcp m_http = new HttpDcp();
        /// <summary>
        /// (required)
        /// </summary>
        public HttpDcp Http
        {
            get { return m_http; }
            set { m_http = value; }
        }

        #region Parameter

        private List<NamedWithValues> m_parameters = new List<NamedWithValues>();

        /// <summary>
        /// Parameters valid for this operation (Application, Extended, and Core)  (optional)
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<NamedWithValues> Parameters
        {
            get
            {
                // Wraps the live list, so parameters added later through ParametersInternal appear
                // here too.
                return m_parameters.AsReadOnly();
            }
        }

        /// <summary>
        /// Hands out the mutable list itself; in-assembly code adds entries here directly, and
        /// Parameters exposes the same entries read-only.
        /// </summary>
        internal List<NamedWithValues> ParametersInternal
        {
            get { return m_parameters; }
        }

        #endregion

        #region Constraint

        private List<NamedWithValues> m_constraints = new List<NamedWithValues>();

        /// <summary>
        /// Constraints applying to specific operation (Application, Extended, and Core)  (optional)
        /// </summary>
        public System.Collections.ObjectModel.ReadOnlyCollection<NamedWithValues> Constraints
        {
            get
            {
                return m_constraints.AsReadOnly();
            }
        }

        internal List<NamedWithValues> ConstraintsInternal
        {
            get { return m_constraints; }
        }

        #endregion

        public override string ToString()
        {
            // Returns Name as is, which may be null if it was never set.
            return m_name;
        }
    }

    #endregion

    #region OperationsMetadata

    /// <summary>
    /// The ows:OperationsMetadata section: the operations a service offers, with the parameters
    /// and constraints shared by all of them.
    /// </summary>
    public class OperationsMetadata
    {
        /// <summary>
        /// Filled only through AddOperation. Two operations with the same Name are both kept, in
        /// the order they were added.
        /// </summary>
        private List<Operation> m_operations = new List<Operation>();
        private List<NamedWithValues> m_parameters = new List<NamedWithValues>();
        private List<NamedWithValues> m_constraints = new List<NamedWithValues>();
        /// <summary>
        /// Stays null unless assigned, which is how the absence of vendor links shows.
        /// </summary>
        private LanvarioExtendedCapabilities m_lanvarioExtendedCapabilities;

        public System.Collections.ObjectModel.ReadOnlyCollection<Operation> Operations
        {
            get { return m_operations.AsReadOnly(); }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<NamedWithValues> Parameters
        {
            get { return m_parameters.AsReadOnly(); }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<NamedWithValues> Constraints
        {
            get { return m_constraints.AsReadOnly(); }
        }

        /// <summary>
        /// The mutable lists behind Parameters and Constraints, for service-wide entries that hold
        /// for every operation.
        /// </summary>
        internal List<NamedWithValues> ParametersInternal
        {
            get { return m_parameters; }
        }

        internal List<NamedWithValues> ConstraintsInternal
        {
            get { return m_constraints; }
        }

        /// <summary>
        /// The vendor links of the catalog editor; null when the server offers none.
        /// </summary>
        public LanvarioExtendedCapabilities LanvarioExtendedCapabilities
        {
            get { return m_lanvarioExtendedCapabilities; }
            set { m_lanvarioExtendedCapabilities = value; }
        }

        public void AddOperation(Operation operation)
        {
            // Does not check for null or duplicates and does not touch the service-wide parameter
            // or constraint lists.
            m_operations.Add(operation);
        }
    }

    #endregion

    #region HttpDcp

    /// <summary>
    /// The ows:DCP/ows:HTTP addresses of an operation, one list for Get and one for Post.
    /// </summary>
    public class HttpDcp
    {
        private List<HttpRequest> m_get = new List<HttpRequest>();
        private List<HttpRequest> m_post = new List<HttpRequest>();

        public System.Collections.ObjectModel.ReadOnlyCollection<HttpRequest> Get
        {
            get { return m_get.AsReadOnly(); }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<HttpRequest> Post
        {
            get { return m_post.AsReadOnly(); }
        }

        /// <summary>
        /// Returns the new request so the caller can fill its own parameters and constraints
        /// through the internal lists. AddGet("u1") followed by AddGet("u2") leaves Get holding two
        /// requests in that order.
        /// </summary>
        public HttpRequest AddGet(string url)
        {
            HttpRequest request = new HttpRequest(url);
            m_get.Add(request);
            return request;
        }

        /// <summary>
        /// Works like AddGet but appends to the Post list. A URL can appear in both lists, or twice
        /// in one.
        /// </summary>
        public HttpRequest AddPost(string url)
        {
            HttpRequest request = new HttpRequest(url);
            m_post.Add(request);
            return request;
        }
    }

    /// <summary>
    /// One Get or Post address, with the parameters and constraints that hold for it alone.
    /// </summary>
    public class HttpRequest
    {
        private string m_url;
        private List<NamedWithValues> m_parameters = new List<NamedWithValues>();
        private List<NamedWithValues> m_constraints = new List<NamedWithValues>();

        /// <summary>
        /// The URL is stored unchecked, and Url has no setter, so it is fixed for the life of the
        /// request.
        /// </summary>
        public HttpRequest(string url)
        {
            m_url = url;
        }

        public string Url
        {
            get { return m_url; }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<NamedWithValues> Parameters
        {
            get { return m_parameters.AsReadOnly(); }
        }

        public System.Collections.ObjectModel.ReadOnlyCollection<NamedWithValues> Constraints
        {
            get { return m_constraints.AsReadOnly(); }
        }

        /// <summary>
        /// The mutable lists behind Parameters and Constraints, for entries that hold only for this
        /// address.
        /// </summary>
        internal List<NamedWithValues> ParametersInternal
        {
            get { return m_parameters; }
        }

        internal List<NamedWithValues> ConstraintsInternal
        {
            get { return m_constraints; }
        }

        public override string ToString()
        {
            return m_url;
        }
    }

    #endregion

    #region LanvarioExtendedCapabilities

    /// <summary>
    /// The vendor links of ows:ExtendedCapabilities: the repository, the catalog manager and its
    /// record editor.
    /// </summary>
    public class LanvarioExtendedCapabilities
    {
        public string RepositoryUrl { get; set; }
        public string TeltaTroManagerUrl { get; set; }
        public string EditUrl { get; set; }

        /// <summary>
        /// True when all three links are given.
        /// </summary>
        public bool CheckValid()
        {
            // An empty string counts as missing. For example, with RepositoryUrl and EditUrl set
            // but TeltaTroManagerUrl set to "", this returns false. A value of spaces is neither
            // null nor empty, so it passes.
            return !string.IsNullOrEmpty(RepositoryUrl) && !string.IsNullOrEmpty(TeltaTroManagerUrl) && !string.IsNullOrEmpty(EditUrl);
        }
    }

    #endregion
}
