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
            // Each call makes a new wrapper, but it views m_values directly, so values added later
            // through AddValue still appear in it; callers cannot modify it.
            get { return new System.Collections.ObjectModel.ReadOnlyCollection<string>(m_values); }
        }

        private List<string> m_values = new List<string>();

        #endregion

        #region Methods

        /// <summary>
        /// Only this assembly fills the list; order of insertion is kept and duplicates or nulls
        /// are not rejected.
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
        /// Starts with an empty instance so Http is not null before anything is assigned.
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
                // A read-only view over the live list, not a snapshot; entries added through
                // ParametersInternal show up in it.
                return m_parameters.AsReadOnly();
            }
        }

        /// <summary>
        /// Gives code in this assembly the mutable list to fill, while outside callers only get the
        /// read-only view.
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

        /// <summary>
        /// Same pattern as ParametersInternal, for constraints.
        /// </summary>
        internal List<NamedWithValues> ConstraintsInternal
        {
            get { return m_constraints; }
        }

        #endregion

        public override string ToString()
        {
            return m_name;
        }
    }

    #endregion
}
