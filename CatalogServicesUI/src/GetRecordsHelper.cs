using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using System.Threading;
using System.Xml;
using System.Diagnostics;
using LANVARIO.Ogc.Csw;
using LANVARIO.Ogc.Csw.Client;
using LANVARIO.Ogc.Filter;
using LANVARIO.Ogc.Ows.Client;

namespace CatalogServicesUI
{
    /// <summary>
    /// Structure containing a namespace prefix and its corresponding URI
    /// </summary>
    internal class NamespaceInfo
    {
        public string Prefix;
        public string Uri;

        /// <summary>
        /// Creates a NamespaceInfo with specified prefix and corresponding Uri
        /// </summary>
        /// <param name="prefix">Namespace prefix</param>
        /// <param name="uri">Corresponding URI</param>
        public NamespaceInfo(string prefix, string uri)
        {
            Prefix = prefix;
            Uri = uri;
        }
    }

    /// <summary>
    /// Thread that calls GetRecords on a given Discovery instance and populates a given Results object
    /// </summary>
    public class GetRecordsHelper
    {
        #region Fields
        /// <summary>
        /// The discovery.
        /// </summary>
        private Discovery discovery;

        /// <summary>
        /// The server info.
        /// </summary>
        private ServerBrowseInfo serverInfo;

        /// <summary>
        /// The element set.
        /// </summary>
        private ElementSetType elementSet;

        /// <summary>
        /// The type names.
        /// </summary>
        private System.Collections.ObjectModel.Collection<string> typeNames;

        /// <summary>
        /// The output schema.
        /// </summary>
        private string outputSchema;

        /// <summary>
        /// The filter.
        /// </summary>
        private IFilter filter;

        /// <summary>
        /// The sort properties.
        /// </summary>
        private System.Collections.ObjectModel.Collection<SortProperty> sortProperties;

        /// <summary>
        /// The get records thread call back.
        /// </summary>
        private GetRecordsThreadCallBackDelegate getRecordsThreadCallBack;

        /// <summary>
        /// The results.
        /// </summary>
        private SearchResults results;

        /// <summary>
        /// tab control for this thread
        /// </summary>
        private ResultsTabItem _tab;

        /// <summary>
        /// Background worker for async operations
        /// </summary>
        private readonly BackgroundWorker _backgroundWorker;

        /// <summary>
        /// The thread in which the GetRecords task is being performed
        /// </summary>
        private Thread _mThread;

        static Mutex _mut = new Mutex();

        /// <summary>
        /// Dictionary of record type name to namespace information
        /// </summary>
        private static Dictionary<string, NamespaceInfo> _recordTypeToNamespace;
        #endregion Fields

        private SearchDefinition searchDefinition;
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="GetRecordsHelper"/> class. 
        /// Execute the 'GetRecords' under the hood.
        /// </summary>
        public GetRecordsHelper()
        {
            _backgroundWorker = new BackgroundWorker();
            _backgroundWorker.DoWork += _backgroundWorker_DoWork;
            _backgroundWorker.RunWorkerCompleted += _backgroundWorker_RunWorkerCompleted;
            _backgroundWorker.WorkerSupportsCancellation = true;
        }
        #endregion Constructors

        #region Methods

        /// <summary>
        /// Performs a get records, and generates resulting nodes
        /// </summary>
        /// <param name="tab">tab to use</param>
        /// <param name="discovery">Discovery instance</param>
        /// <param name="serverInfo">The serverinfo.</param>
        /// <returns>Search Results</returns>
        /// <exception cref="T:System.Threading.ThreadAbortException">If thread aborts.</exception>
        /// <param name="elementSet">The element set.</param>
        /// <param name="typeNames">The type names.</param>
        /// <param name="outputSchema">The output schema.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="sortProperties">The sort properties.</param>
        /// <param name="searchDefinition"> The Search definition of the get records operation</param>
        public SearchResults GetRecordsSynchronous(ResultsTabItem tab, Discovery discovery, ServerBrowseInfo serverInfo, ElementSetType elementSet, System.Collections.ObjectModel.Collection<string> typeNames,
            string outputSchema,
            IFilter filter, System.Collections.ObjectModel.Collection<SortProperty> sortProperties, SearchDefinition searchDefinition)
        {
            // Overwrites all request state held by this instance, so one helper must not run a
            // synchronous and an asynchronous query at the same time.
            _tab = tab;
            this.discovery = discovery;
            this.serverInfo = serverInfo;
            this.elementSet = elementSet;
            this.typeNames = typeNames;
            this.outputSchema = outputSchema;
            this.filter = filter;
            this.sortProperties = sortProperties;
            this.searchDefinition = searchDefinition;
            // Cleared so a callback left over from an earlier asynchronous call is not kept on
            // this instance.
            getRecordsThreadCallBack = null;

            try
            {
                GetRecords();
            }
            catch (Exception ex)
            {
                // If the failure happens before GetRecords creates the results, nothing records
                // the error and the caller gets null, or the results of an earlier run.
                if (results != null)
                {
                    results.IsError = true;
                    results.Error = ex;
                }
            }

            return results;
        }


        /// <summary>
        /// Asynchronously executes a GetRecords
        /// </summary>
        /// <param name="tab">tab to perform operation on</param>
        /// <param name="getRecordsThreadCallBack">The get records thread call back.</param>
        /// <param name="discovery">The discovery.</param>
        /// <param name="serverInfo">The server info.</param>
        /// <param name="elementSet">The element set.</param>
        /// <param name="typeNames">The type names.</param>
        /// <param name="outputSchema">The output schema.</param>
        /// <param name="filter">The filter.</param>
        /// <param name="sortProperties">The sort properties.</param>
        /// <param name="searchDefinition">The search definition of the get records operation</param>
        public void GetRecordsAsync(ResultsTabItem tab,
            GetRecordsThreadCallBackDelegate getRecordsThreadCallBack, Discovery discovery, ServerBrowseInfo serverInfo,
            ElementSetType elementSet, System.Collections.ObjectModel.Collection<string> typeNames,
            string outputSchema, IFilter filter, System.Collections.ObjectModel.Collection<SortProperty> sortProperties, SearchDefinition searchDefinition)
        {
            _tab = tab;
            this.discovery = discovery;
            this.serverInfo = serverInfo;
            this.elementSet = elementSet;
            this.typeNames = typeNames;
            this.outputSchema = outputSchema;
            this.filter = filter;
            this.searchDefinition = searchDefinition;
            this.sortProperties = sortProperties;
            this.getRecordsThreadCallBack = getRecordsThreadCallBack;

            // save the helper on tab in case we need to cancel it
            tab.GetRecordsHelper = this;

            // RunWorkerAsync captures the current SynchronizationContext, so RunWorkerCompleted
            // runs on the UI dispatcher only if one is set before the call. With no context it
            // runs on a pool thread.
            if (SynchronizationContext.Current == null)
                System.Threading.SynchronizationContext.SetSynchronizationContext(new System.Windows.Threading.DispatcherSynchronizationContext());
            // Throws InvalidOperationException if this worker is still busy; call
            // CancelGetRecordsAsync and wait for completion before reusing the helper.
            _backgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Cancels any outstanding async getrecord requests
        /// </summary>
        public void CancelGetRecordsAsync()
        {
            if (_backgroundWorker.IsBusy)
            {
                if (!_backgroundWorker.CancellationPending)
                    _backgroundWorker.CancelAsync();

                // Holds the static mutex so that the completion handler cannot clear _mThread
                // between the null check and Abort. The mutex is shared by every helper, so
                // cancellation and completion across all tabs run one at a time.
                _mut.WaitOne();
                if (_mThread != null)
                {
                    try
                    {
                        // GetRecords checks CancelAsync's flag only before it sends its request.
                        // Aborting the worker thread is what interrupts a blocking request.
                        _mThread.Abort();
                        _mThread = null;
                    }
                    catch
                    {
                    }
                }
                _mut.ReleaseMutex();
            }
        }

        /// <summary>
        /// Handles the DoWork event of the _backgroundWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.DoWorkEventArgs"/> instance containing the event data.</param>
        private void _backgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            try
            {
                // Stored so CancelGetRecordsAsync can abort this exact pool thread. A cancel that
                // arrives before this line finds null and aborts nothing; GetRecords then sends no
                // request, and the run is reported as cancelled.
                _mThread = Thread.CurrentThread;
                GetRecords();
                e.Cancel = _backgroundWorker.CancellationPending;
            }
            catch (Exception ex)
            {
                // An abort can arrive wrapped when it hits inside the request call, so the inner
                // exception is checked as well.
                if (ex is ThreadAbortException || (ex.InnerException != null && ex.InnerException is ThreadAbortException))
                {
                    // Without ResetAbort the ThreadAbortException is rethrown at the end of the
                    // catch, and the pool thread dies instead of completing as cancelled.
                    Thread.ResetAbort();

                    // Setting Cancel makes RunWorkerCompleted report Cancelled, so the callback
                    // gets results with IsCancelled set.
                    e.Cancel = true;
                }
                else if (results != null)
                {
                    results.IsError = true;
                    results.Error = ex;
                }
            }
        }

        /// <summary>
        /// Handles the RunWorkerCompleted event of the _backgroundWorker control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.ComponentModel.RunWorkerCompletedEventArgs"/> instance containing the event data.</param>
        private void _backgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The cancelled and error branches call the callback without a null check. The
            // synchronous path sets it to null but never starts the worker, so only asynchronous
            // runs reach this handler.
            if (e.Cancelled)
            {
                results.IsCancelled = true;
                getRecordsThreadCallBack(results);
            }
            else if (e.Error != null)
            {
                results.IsError = true;
                results.Error = e.Error;
                getRecordsThreadCallBack(results);
            }
            else if (getRecordsThreadCallBack != null)
            {
                getRecordsThreadCallBack(results);
            }

            // Cleared under the mutex so a late cancel does not abort a pool thread that has
            // already moved on to other work.
            _mut.WaitOne();
            _mThread = null;
            _mut.ReleaseMutex();
        }

        /// <summary>
        /// Adds additional namespaces to the namespace dictionary based on the prefix to namespace
        /// mapping found in the xml mapping file. This may or may not be required, depending 
        /// on the server that will be servicing the request
        /// </summary>
        /// <param name="typeNames">Type names whose namespaces need to be defined</param>
        /// <param name="namespaces">Namespace dictionary, the namespace prefix will be added 
        /// and mapped to its corresponding URI</param>
        private static void AddNamespacesForTypeNames(System.Collections.ObjectModel.Collection<string> typeNames, NamespaceDictionary namespaces)
        {
            // This is an optimization to avoid having to load and parse the mapping file
            // every time we run a GetRecords
            if (_recordTypeToNamespace == null)
            {
                // Filled here and published only once loaded, so a query on another thread sees no
                // map or the whole one. A missing or bad config file leaves the map empty or partly
                // filled for the life of the process.
                Dictionary<string, NamespaceInfo> recordTypeToNamespace = new Dictionary<string, NamespaceInfo>();

                // The mapping is read from the executable's own .config file, in
                // /configuration/NamespaceTranslations/Translation elements with TypeName, Prefix
                // and Uri attributes.
                string configFilePath = Assembly.GetExecutingAssembly().Location + ".config";
                try
                {
                    XmlDocument doc = new XmlDocument();
                    doc.Load(configFilePath);
                    foreach (XmlNode node in doc.DocumentElement.SelectNodes("/configuration/NamespaceTranslations/Translation"))
                    {
                        // A duplicate TypeName or a missing attribute skips only that Translation.
                        try
                        {
                            recordTypeToNamespace.Add(node.Attributes["TypeName"].Value,
                                new NamespaceInfo(node.Attributes["Prefix"].Value, node.Attributes["Uri"].Value));
                        }
                        catch (Exception ex)
                        {
                            Trace.WriteLine(string.Format("Error loading a Namespace Translation from file '{0}'. Error: {1}", configFilePath, ex.Message));
                        }
                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine(string.Format("Error loading Namespace Translations from file '{0}'. Error: {1}", configFilePath, ex.Message));
                }
                _recordTypeToNamespace = recordTypeToNamespace;
            }

            // look up this namespace and add it to the namespace dictionary
            foreach (string typeName in typeNames)
            {
                // Errors from AddNamespace, such as a prefix already present, are swallowed so one
                // bad type name cannot stop the query.
                try
                {
                    if (_recordTypeToNamespace != null)
                    {
                        NamespaceInfo info = null;
                        _recordTypeToNamespace.TryGetValue(typeName, out info);
                        if (info != null)
                            namespaces.AddNamespace(info.Prefix, info.Uri);
                    }
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Performs an actual get records
        /// </summary>
        private void GetRecords()
        {
            // Created fresh for each query, so a failure partway through leaves an object with
            // only these fields set and Records still null.
            results = new SearchResults();
            results.ServerInfo = serverInfo;
            results.ElementSet = elementSet;
            results.Tab = _tab;
            results.TypeNames = typeNames;
            results.OutputSchema = outputSchema;
            results.Filter = filter;
            results.SearchDefinition = searchDefinition;

            GetRecordsResponse resp = null;

            // A cancel of this asynchronous run that came before its thread could be aborted.
            if (_backgroundWorker.IsBusy && _backgroundWorker.CancellationPending)
                return;

            // Paging state lives on the shared ServerBrowseInfo. A NextRecord of 0 or less, as
            // after the last page, starts over at position 1 (the first record). Otherwise a query
            // with NextRecord 11 asks for records from 11 on.
            serverInfo.CurrentStartPosition = (serverInfo.NextRecord > 0) ? serverInfo.NextRecord : 1;

            GetRecordsRequest req = discovery.CreateGetRecordsRequest();
            req.ElementSetName = elementSet;
            req.TypeNames = typeNames;
            req.OutputSchema = outputSchema;
            req.FilterConstraint = filter;
            req.StartPosition = serverInfo.CurrentStartPosition;
            req.MaxRecords = serverInfo.MaxRecords;
            req.SortBy = sortProperties;

            if (serverInfo.Server.RequiresQueryNamespaces)
                AddNamespacesForTypeNames(req.TypeNames, req.Namespaces);

            Operation op = discovery.Service.SupportsOperation("GetRecords");
            foreach (string val in discovery.Service.OperationParameterValues(op, "OutputSchema"))
            {
            }

            using (Utilities.OperationTimer opTimer = new Utilities.OperationTimer())
            {
                discovery.DebugMode = true;
                resp = discovery.GetRecords(req);
                // Read from this query's own timer, so queries running at the same time keep
                // their own timings.
                results.OperationTime = opTimer.Elapsed;
            }

            // These updates feed the next call's start position, so a failed request leaves the
            // paging position where it was.
            serverInfo.NextRecord = resp.SearchResults.NextRecord;
            serverInfo.CurrrentNumberOfRecordsMatched = resp.SearchResults.NumberOfRecordsMatched;
            serverInfo.CurrentNumberOfRecordsReturned = resp.SearchResults.NumberOfRecordsReturned;

            results.Records = resp.SearchResults.Records;
        }
        #endregion Methods
    }
}
