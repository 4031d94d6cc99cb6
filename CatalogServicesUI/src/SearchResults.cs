using System;
using System.Collections.ObjectModel;
using LANVARIO.Ogc.Csw;
using LANVARIO.Ogc.Csw.Client;
using LANVARIO.Ogc.Filter;

namespace CatalogServicesUI
{
    /// <summary>
    /// Passed to the search results view
    /// </summary>
    /// 
    public class RetrieveMapperListEventArgs : EventArgs
    {
        public RetrieveMapperListEventArgs() : base() { }

    }
    /// <summary>
    /// Holds one query's outcome for a results tab. IsCancelled and IsError are separate flags, and
    /// Records is null whenever the query did not complete.
    /// </summary>
    public class SearchResults
    {
        #region Properties

        /// <summary>
        /// Gets or sets the records.
        /// </summary>
        /// <value>The records.</value>
        public ReadOnlyCollection<AbstractRecord> Records { get; set; }

        /// <summary>
        /// Gets or sets the server info.
        /// </summary>
        /// <value>The server info.</value>
        public ServerBrowseInfo ServerInfo { get; set; }

        /// <summary>
        /// Gets or sets the element set.
        /// </summary>
        /// <value>The element set.</value>
        public ElementSetType ElementSet { get; set; }

        /// <summary>
        /// Gets or sets the saved element set.
        /// </summary>
        /// <value>The element set.</value>
        /// 
        public ElementSetType SavedElementSet { get; set; }

        /// <summary>
        /// Gets or sets the operation time.
        /// </summary>
        /// <value>The operation time.</value>
        public TimeSpan OperationTime { get; set; }
        /// <summary>
        /// tab item associated with this set of results
        /// </summary>
        public ResultsTabItem Tab { get; set; }

        /// <summary>
        /// typenames queried
        /// </summary>
        public Collection<string> TypeNames { get; set; }

        /// <summary>
        /// output schema queried
        /// </summary>
        public string OutputSchema { get; set; }

        /// <summary>
        /// True if operation was cancelled
        /// </summary>
        public bool IsCancelled { get; set; }

        /// <summary>
        /// True if an error occurred
        /// </summary>
        public bool IsError { get; set; }

        /// <summary>
        /// If IsError is true, contains the Exception associated with the error
        /// </summary>
        public Exception Error { get; set; }

        /// <summary>
        /// Filter used for the query
        /// </summary>
        public LANVARIO.Ogc.Filter.IFilter Filter { get; set; }
        /// <summary>
        /// Null for searches made without a definition. MapperWindowInfo depends on it.
        /// </summary>
        public SearchDefinition SearchDefinition { get; set; }
        public MapperWindowInfo MapperWindowInfo
        {
            get
            {
                if (this.SearchDefinition == null)
                    return null;
                // Returns null only when SearchDefinition is null. A definition without a
                // FilterDefinition throws NullReferenceException here.
                return this.SearchDefinition.FilterDefinition.MapperWindowInfo;
            }
        }
        #endregion Properties
    }
}
