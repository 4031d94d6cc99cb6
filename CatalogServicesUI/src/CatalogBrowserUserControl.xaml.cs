/*
 * Hosts the catalog search UI and connects it to a host application. Search reads the criteria
 * from the FilterPanel and asks the host for the current map extent through the Retrieve* events.
 * It then opens a ResultsTabItem with its own ServerBrowseInfo paging state and passes it to
 * RunSearch, which queries the catalog in the background or synchronously; each outcome ends in
 * DisplayResults. The host pushes map windows, extents and errors in through the On* handlers,
 * which keep the filter panel's map window list current. Link launches and link actions go to the
 * host's delegates, and the static record methods fetch and show a record's details from a
 * Discovery.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Interop;
using LANVARIO.Ogc.Csw;
using LANVARIO.Ogc.Csw.Client;
using LANVARIO.Ogc.Filter;
using SchemaProviderDefinitions;

namespace CatalogServicesUI
{
    /// <summary>
    /// The catalog browser: the search panel and a results tab per search. The host hands it the
    /// server list and its delegates, feeds it map windows, extents and errors through the On*
    /// handlers, and answers its Retrieve* events.
    /// </summary>
    public partial class CatalogBrowserUserControl : UserControl, IDistributionInfoLauncher
    {
        /// <summary>
        /// Starts as Wide, so setting Wide before any change returns early and lays nothing out
        /// again.
        /// </summary>
        private DisplayMode _displayMode = DisplayMode.Wide;

        public CatalogBrowserUserControl()
        {
            InitializeComponent();
            // An empty list still leaves the None and Selection entries, with None selected
            // (IndexOf of the null selection is -1, raised to 0), and attaches the selection
            // handler that UpdateMapperList detaches and reattaches on every call.
            UpdateMapperList(new List<MapperWindowInfo>());
        }

        #region Host interface

        /// <summary>
        /// Raised when the control loads, to ask the host for its map windows; the list itself
        /// changes only through UpdateMapperList and the other On* handlers.
        /// </summary>
        public event RetrieveMapperListEventHandler RetrieveMapperList;
        /// <summary>
        /// Raised by Search before a filter is built, so the host can set the extent on the chosen
        /// entry; the None entry raises neither of these two.
        /// </summary>
        public event RetrieveMapperBBoxEventHandler RetrieveMapperBBox;
        public event RetrieveSelectionBBoxEventHandler RetrieveSelectionBBox;
        /// <summary>
        /// Raised when a host map window (positive ID) becomes the selected entry of the list.
        /// </summary>
        public event SetMapperWindowAsFrontEventHandler SetMapperWindowAsFront;

        /// <summary>
        /// Both delegates are optional: without LaunchUrlDelegate a launch does nothing, and
        /// without DistributionOptionActionsDelegate GetActions answers -1.
        /// </summary>
        public LaunchUrlDelegate LaunchUrlDelegate { get; set; }
        public DistributionOptionActionsDelegate DistributionOptionActionsDelegate { get; set; }
        public DrawBoundsOnMapDelegate DrawBoundsOnMap { get; set; }
        public ShowOptionsDialogDelegate ShowOptionsDialogDelegate { get; set; }

        /// <summary>
        /// The host window that owns the dialogs this control opens.
        /// </summary>
        public IntPtr OwnerHWnd { get; set; }

        public Servers Servers
        {
            // Goes straight to the filter panel's server box; this control keeps no copy.
            set { filterPanel.Servers = value; }
        }

        /// <summary>
        /// Records per page, as typed or chosen in the page size box (10 when it holds no number).
        /// </summary>
        public int PageSize
        {
            get
            {
                int pageSize;
                // Non-numbers, zero and negatives fall back to 10: "25" gives 25, while "abc", "0"
                // and "-5" give 10.
                return int.TryParse(comboBoxPageSize.Text, out pageSize) && pageSize > 0 ? pageSize : 10;
            }
            // Stored as text, so a value of 0 or less is kept as typed but read back as 10.
            set { comboBoxPageSize.Text = value.ToString(); }
        }

        public double SearchPanelWidth
        {
            // GridLength.Value is the declared number, a pixel width for an absolute column but a
            // weight for a star column, not the rendered width.
            get { return columnSearchPanel.Width.Value; }
        }

        /// <summary>
        /// Wide puts the results beside the search panel, Narrow under it. The shown records are
        /// laid out again for the new mode.
        /// </summary>
        public DisplayMode DisplayMode
        {
            get { return _displayMode; }
            set
            {
                // An unchanged mode returns at once, so repeated sets do not lay out and redraw
                // every tab again.
                if (_displayMode == value)
                {
                    return;
                }
                _displayMode = value;
                bool narrow = value == DisplayMode.Narrow;
                // Narrow puts the results in row 1 across both columns, under a search panel that
                // also spans both; Wide puts them in row 0, column 1, beside the search panel.
                Grid.SetRow(tabControlResults, narrow ? 1 : 0);
                Grid.SetColumn(tabControlResults, narrow ? 0 : 1);
                Grid.SetColumnSpan(tabControlResults, narrow ? 2 : 1);
                Grid.SetColumnSpan(searchPanel, narrow ? 2 : 1);
                // The star row takes the remaining height, the search panel's in Wide and the
                // results' in Narrow, while the other row sizes to its content.
                rowSearchPanel.Height = narrow ? GridLength.Auto : new GridLength(1, GridUnitType.Star);
                rowResults.Height = narrow ? new GridLength(1, GridUnitType.Star) : GridLength.Auto;
                // Tabs still waiting for their first results have no SearchResults and are
                // skipped.
                foreach (ResultsTabItem tab in tabControlResults.Items)
                {
                    if (tab.ResultsView.SearchResults != null)
                    {
                        tab.ResultsView.RedisplayRecords(tab.ResultsView.SearchResults.ElementSet, false);
                    }
                }
            }
        }

        public void SetWindowOwner(Window window)
        {
            // A zero handle leaves the window unowned; otherwise the Win32 host window becomes its
            // owner through WindowInteropHelper, since the WPF Owner property takes only a WPF
            // Window.
            if (OwnerHWnd != IntPtr.Zero)
            {
                new WindowInteropHelper(window).Owner = OwnerHWnd;
            }
        }

        /// <summary>
        /// Searches the catalog for the text (all its records when there is none) in a new tab.
        /// </summary>
        public void SearchForText(Server server, string fileName)
        {
            // A null server keeps the catalog already selected in the panel, and a null text is
            // stored as empty.
            if (server != null)
            {
                filterPanel.SelectedServer = server;
            }
            filterPanel.SearchText = fileName ?? "";
            // Each call opens a new results tab rather than reusing one.
            Search();
        }

        /// <summary>
        /// Lists None, the selection and the host's map windows, keeping the chosen one if it is
        /// still open.
        /// </summary>
        public void UpdateMapperList(List<MapperWindowInfo> mapperWindows)
        {
            ComboBox combo = filterPanel.comboBoxMapWindows;
            object selected = combo.SelectedItem;
            // Detached while the list is rebuilt, so that clearing and refilling it does not raise
            // SetMapperWindowAsFront for entries passing through the selection.
            combo.SelectionChanged -= comboBoxMapWindows_SelectionChanged;
            combo.Items.Clear();
            combo.Items.Add(FilterPanel.NoneDummyMapperWindow);
            combo.Items.Add(FilterPanel.SelectionDummyMapperWindow);
            foreach (MapperWindowInfo mapperWindow in mapperWindows)
            {
                combo.Items.Add(mapperWindow);
            }
            // The old selection is looked up by Equals among the new entries; when it is gone
            // (IndexOf gives -1), None at index 0 is selected. Reattaching only after this keeps a
            // kept selection from bringing its window to the front.
            combo.SelectedIndex = Math.Max(0, combo.Items.IndexOf(selected));
            combo.SelectionChanged += comboBoxMapWindows_SelectionChanged;
        }

        public void OnUpdateMapperList(object source, UpdateMapperListEventArgs eventArgs)
        {
            UpdateMapperList(eventArgs.MapperWindowInfos);
        }

        /// <summary>
        /// Keeps the extent of the map window. When the user moved the map of the shown results
        /// and asked them to follow it, the search is run again for the new extent.
        /// </summary>
        public void OnUpdateMapperBBox(object source, UpdateBBoxEventArgs eventArgs)
        {
            MapperWindowInfo mapper = eventArgs.MapperWindowInfo;
            if (mapper == null)
            {
                return;
            }
            // The extent goes on the list's own entry (added when unknown), the object that the
            // filter panel puts into a search definition.
            FindMapperWindow(mapper).BBox = mapper.BBox;

            ResultsTabItem tab = tabControlResults.SelectedItem as ResultsTabItem;
            // Reruns only for a move made by the user, on the selected tab, with no request still
            // running (DisplayResults clears GetRecordsHelper), with Follow map checked, and when
            // that tab was searched with this same map window.
            if (eventArgs.FromUserInteraction && tab != null && tab.GetRecordsHelper == null && tab.ResultsView.checkBoxFollowMap.IsChecked == true &&
                mapper.Equals(tab.SearchDefinition.FilterDefinition.MapperWindowInfo))
            {
                SearchDefinition definition = tab.SearchDefinition;
                // The new extent is written into the tab's own definition and paging restarts at
                // record 1, so the same tab shows the first page of the moved area instead of a
                // new tab opening.
                definition.FilterDefinition.MapperWindowInfo.BBox = mapper.BBox;
                tab.ServerInfo.NextRecord = 1;
                // CreateFilter runs after the extent is updated, so the new filter carries the
                // moved area; the request runs in the background with the server's default output
                // schema.
                RunSearch(tab, definition.ElementSet, definition.TypeNames, definition.Server.DefaultGetRecordsOutputSchema, definition.FilterDefinition.CreateFilter(), true);
            }
        }

        public void OnUpdateSelectionBBox(object source, UpdateBBoxEventArgs eventArgs)
        {
            if (eventArgs.MapperWindowInfo != null)
            {
                // The Selection entry is a static shared by every filter panel, so this extent
                // applies to all of them.
                FilterPanel.SelectionDummyMapperWindow.BBox = eventArgs.MapperWindowInfo.BBox;
            }
        }

        public void OnMapperWindowClosed(object source, MapperWindowClosedEventArgs eventArgs)
        {
            ComboBox combo = filterPanel.comboBoxMapWindows;
            int index = combo.Items.IndexOf(eventArgs.MapperWindow);
            // Index 0 and 1 are None and Selection, which are never removed, and -1 means the
            // window is not listed; only host windows from index 2 on are removed.
            if (index > 1)
            {
                if (combo.SelectedIndex == index)
                {
                    // None is selected before the removal so the box is not left on a removed
                    // entry; None has a negative ID, so no front-window event is raised.
                    combo.SelectedIndex = 0;
                }
                combo.Items.RemoveAt(index);
            }
        }

        public void OnUpdateFrontWindow(object source, MapperWindowClosedEventArgs eventArgs)
        {
            if (eventArgs.MapperWindow != null)
            {
                // An unknown window is added first by FindMapperWindow; the selection change also
                // runs comboBoxMapWindows_SelectionChanged, which raises SetMapperWindowAsFront
                // for that window.
                filterPanel.comboBoxMapWindows.SelectedItem = FindMapperWindow(eventArgs.MapperWindow);
            }
        }

        public void OnErrorRaised(object source, ErrorRaisedEventArgs eventArgs)
        {
            MessageBox.Show(eventArgs.ErrorMessage, Properties.Resources.CB_CATALOGBROWSER, MessageBoxButton.OK, MessageBoxImage.Warning);
        }

        #endregion

        #region IDistributionInfoLauncher

        public void LaunchUrl(IDistributionInfo info, IRecordViewer viewer, bool saveOnly)
        {
            if (LaunchUrlDelegate != null)
            {
                LaunchUrlDelegate(info, viewer, saveOnly);
            }
        }

        public int GetActions(IDistributionInfo info)
        {
            // -1 matches neither action code, so ActionsOnRecord labels such a link as open and
            // offers no save item.
            return DistributionOptionActionsDelegate == null ? -1 : DistributionOptionActionsDelegate(info);
        }

        #endregion

        #region Searching

        /// <summary>
        /// Runs the search of the panel in a new results tab.
        /// </summary>
        private void Search()
        {
            try
            {
                SearchDefinition definition = filterPanel.GetSearchDefinition();
                // Null means no catalog is chosen; the panel has already told the user.
                if (definition == null)
                {
                    return;
                }
                // Raised before CreateFilter, so an extent that the host sets on the entry during
                // the synchronous event handlers is in the filter.
                RetrieveBBox(definition.FilterDefinition.MapperWindowInfo);
                // Each tab gets its own paging state; its page size is taken only here, so later
                // edits to the page size box leave open tabs as they are.
                ServerBrowseInfo serverInfo = new ServerBrowseInfo(definition.Server);
                serverInfo.MaxRecords = PageSize;
                ResultsTabItem tab = new ResultsTabItem(this, serverInfo, definition);
                tabControlResults.Items.Add(tab);
                tabControlResults.SelectedItem = tab;
                RunSearch(tab, definition.ElementSet, definition.TypeNames, definition.Server.DefaultGetRecordsOutputSchema, definition.FilterDefinition.CreateFilter(), true);
            }
            catch (Exception ex)
            {
                // RunSearch catches request failures itself and shows them on the tab, so what
                // arrives here comes from the steps before the request.
                MessageBox.Show(ex.Message, Properties.Resources.CB_CATALOGBROWSER, MessageBoxButton.OK, MessageBoxImage.Information);
            }
        }

        /// <summary>
        /// Gets the next page of the results that use this paging state; synchronously (the
        /// results are shown when it returns) unless asked otherwise.
        /// </summary>
        public void GetRecords(ServerBrowseInfo serverInfo, ElementSetType elementSet, Collection<string> typeNames, string outputSchema, IFilter filter, bool async)
        {
            // The paging state identifies the tab; when no open tab uses it, nothing is requested.
            foreach (ResultsTabItem tab in tabControlResults.Items)
            {
                if (tab.ServerInfo == serverInfo)
                {
                    RunSearch(tab, elementSet, typeNames, outputSchema, filter, async);
                    return;
                }
            }
        }

        private void RunSearch(ResultsTabItem tab, ElementSetType elementSet, Collection<string> typeNames, string outputSchema, IFilter filter, bool async)
        {
            Server server = tab.ServerInfo.Server;
            SearchDefinition definition = tab.SearchDefinition;
            try
            {
                // A fresh Discovery per request, built from the server's URL, its capabilities and
                // the configured timeouts.
                Discovery discovery = new Discovery(new OGC_Service(server.Url, server.Capabilities, ConfigurationData.TimeoutConfigurationData));
                GetRecordsHelper helper = new GetRecordsHelper();
                if (async)
                {
                    // In the background the helper calls DisplayResults itself when it is done, so
                    // the busy status stays up until then.
                    tab.UpdateStatusBar(Properties.Resources.CBUC_REQUESTRECORD, true);
                    helper.GetRecordsAsync(tab, DisplayResults, discovery, tab.ServerInfo, elementSet, typeNames, outputSchema, filter, definition.SortProperties, definition);
                }
                else
                {
                    // Synchronously the wait cursor stays up until the results are shown, as
                    // GetRecords documents.
                    using (new Utilities.WaitCursor())
                    {
                        DisplayResults(helper.GetRecordsSynchronous(tab, discovery, tab.ServerInfo, elementSet, typeNames, outputSchema, filter, definition.SortProperties, definition));
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures to build or send the request replace the tab's content with a
                // server-unavailable page and clear the busy state.
                tab.ResultsView.ShowMessage(MessagePage(Properties.Resources.CBUC_PARALINESERVERNOTAVAILABLE, ex.Message));
                tab.UpdateStatusBar(Properties.Resources.CBUC_SERVERNOTAVAILABLE, false);
            }
        }

        /// <summary>
        /// Shows a search's records, or a page telling why there are none.
        /// </summary>
        private void DisplayResults(SearchResults results)
        {
            ResultsTabItem tab = results.Tab;
            // Cleared first, so the tab counts as idle for map following whatever the outcome.
            tab.GetRecordsHelper = null;
            string status;
            // Checked in this order: cancellation, then an error, then an empty result; only a
            // result with records is displayed.
            if (results.IsCancelled)
            {
                status = Properties.Resources.CBUC_PARALINECANCELLEDSEARCH;
                tab.ResultsView.ShowMessage(MessagePage(status, null));
            }
            else if (results.IsError)
            {
                status = Properties.Resources.CBUC_ERRORINSEARCH;
                tab.ResultsView.ShowMessage(MessagePage(Properties.Resources.CBUC_PARALINEERROR, results.Error.Message,
                    Properties.Resources.CBUC_PARALINESEEIFERRORMSGISHELPFUL, Properties.Resources.CBUC_PARALISTTRYANOTHERSERVER));
            }
            else if (results.Records == null || results.Records.Count == 0)
            {
                status = Properties.Resources.CBUC_NORECORDS;
                tab.ResultsView.ShowMessage(MessagePage(Properties.Resources.CBUC_PARALINENORECORDSFOUND, results.SearchDefinition.AsFormattedOutput(),
                    Properties.Resources.CBUC_PARALISTSPELLEDCORRECTLY, Properties.Resources.CBUC_PARALISTLESSSPECIFIC,
                    Properties.Resources.CBUC_PARALISTREMOVEFIELDS, Properties.Resources.CBUC_PARALISTTRYANOTHERSERVER));
            }
            else
            {
                // The request time goes into the completion message in seconds.
                status = string.Format(Properties.Resources.CBUC_REQCOMPLETE, results.OperationTime.TotalSeconds);
                tab.ResultsView.DisplayRecords(results);
                // CB_DEFAULT is passed as the label of the server's default schema, the same text
                // that GetDetailRecord maps back to no schema.
                tab.ResultsView.UpdateDetailOutputSchemas(results.ServerInfo.Server, tab.ResultsView.Discovery.Service, Properties.Resources.CB_DEFAULT);
            }
            tab.UpdateStatusBar(status, false);
        }

        /// <summary>
        /// What the results of the tab were searched for, and which of the matching records show.
        /// </summary>
        public FlowDocument GetSearchCriteriaMessage(ServerBrowseInfo serverInfo, SearchDefinition searchDefinition)
        {
            FlowDocument document = new FlowDocument();
            if (searchDefinition != null)
            {
                document.Blocks.Add(new Paragraph(new Run(Properties.Resources.CBUC_PARALINEYOUSEARCHEDFOR + " " + searchDefinition.AsFormattedOutput())));
            }
            // The shown range comes from the paging state: start 11 with 10 returned and 57
            // matched gives 11, 20 and 57 as the format's arguments.
            document.Blocks.Add(new Paragraph(new Run(string.Format(Properties.Resources.CBUC_RECORDS, serverInfo.CurrentStartPosition,
                serverInfo.CurrentStartPosition + serverInfo.CurrentNumberOfRecordsReturned - 1, serverInfo.CurrrentNumberOfRecordsMatched))));
            return document;
        }

        private static FlowDocument MessagePage(string heading, string detail, params string[] suggestions)
        {
            FlowDocument document = new FlowDocument();
            document.Blocks.Add(new Paragraph(new Bold(new Run(heading))));
            // The detail paragraph is left out when empty, so a cancelled search shows only its
            // heading.
            if (!string.IsNullOrEmpty(detail))
            {
                document.Blocks.Add(new Paragraph(new Run(detail)));
            }
            // Suggestions get an introductory paragraph followed by a list; with none, neither is
            // added.
            if (suggestions.Length > 0)
            {
                List list = new List();
                foreach (string suggestion in suggestions)
                {
                    list.ListItems.Add(new ListItem(new Paragraph(new Run(suggestion))));
                }
                document.Blocks.Add(new Paragraph(new Run(Properties.Resources.CBUC_PARALINESUGGESTIONS)));
                document.Blocks.Add(list);
            }
            return document;
        }

        #endregion

        #region Records

        /// <summary>
        /// The record in full (element set full, in its detail output schema) from its catalog;
        /// the record viewed again from its own XML when it has no identifier or the catalog does not give it.
        /// </summary>
        public static IRecordViewer GetDetailRecord(Discovery discovery, IRecordViewer record, out string status)
        {
            status = null;
            // Without an identifier the catalog cannot be asked, so the record's own XML is viewed
            // again; a null record gives null.
            if (record == null || string.IsNullOrEmpty(record.ID))
            {
                status = Properties.Resources.CBUC_NOIDENTIFIERRECORD;
                return record == null ? null : ViewInFull(record.RawValue, record);
            }
            try
            {
                // The CB_DEFAULT label stands for the server's default schema, so null is passed
                // instead of the label's text.
                string outputSchema = record.DetailOutputSchema == Properties.Resources.CB_DEFAULT ? null : record.DetailOutputSchema;
                GetRecordByIdResponse response = discovery.GetRecordById(ElementSetType.Full, outputSchema, new string[] { record.ID });
                // An empty response and any failure below both fall back to the record's own XML,
                // with a status saying no detailed record came, plus the exception message on
                // failure.
                if (response.Records.Count == 0)
                {
                    status = Properties.Resources.CBUC_NODETAILEDRECORD;
                    return ViewInFull(record.RawValue, record);
                }
                // Only the first returned record is used, viewed with the original record's
                // catalog and detail output schema.
                IRecordViewer detail = ViewInFull(response.Records[0].RawValue, record);
                status = Properties.Resources.CBUC_DETAILEDREORDRETRIEVED;
                return detail;
            }
            catch (Exception ex)
            {
                status = Properties.Resources.CBUC_NODETAILEDRECORD + " " + ex.Message;
                return ViewInFull(record.RawValue, record);
            }
        }

        /// <summary>
        /// A viewer of its own for the record's XML (fetched in full, or its own), with the
        /// record's catalog and detail output schema: a results row already holds the record's own
        /// control, and the record window cannot take it as its content.
        /// </summary>
        private static IRecordViewer ViewInFull(string xmlRecord, IRecordViewer record)
        {
            // When the factory has no viewer for the record's schema information, null comes back
            // and reaches the caller.
            IRecordViewer viewer = SchemaViewerFactory.GetViewerForRecord(ElementSetType.Full.ToString(), xmlRecord, record.SchemaInfo);
            if (viewer != null)
            {
                viewer.CatalogServer = record.CatalogServer;
                viewer.DetailOutputSchema = record.DetailOutputSchema;
            }
            return viewer;
        }

        /// <summary>
        /// Shows the record (fetched in full first when getRecord is set) in the record window.
        /// </summary>
        public static void ShowDetailRecord(Discovery discovery, IRecordViewer record, IRecordBrowser browser, SetWindowOwnerDelegate setWindowOwner,
                                            DrawBoundsOnMapDelegate drawBoundsOnMap, IDistributionInfoLauncher launcher, bool getRecord, out string status)
        {
            status = null;
            // Without getRecord the given record is shown as it is and status stays null.
            IRecordViewer detail = record;
            if (getRecord)
            {
                using (new Utilities.WaitCursor())
                {
                    detail = GetDetailRecord(discovery, record, out status);
                }
            }
            // Null comes only from a null record or from XML that no viewer can show; then nothing
            // opens.
            if (detail != null)
            {
                RecordDetailWindow.Display(detail, browser, setWindowOwner, drawBoundsOnMap, launcher);
            }
        }

        #endregion

        #region Map windows

        /// <summary>
        /// The entry of the map window list for this window (equal IDs), added when missing.
        /// </summary>
        private MapperWindowInfo FindMapperWindow(MapperWindowInfo mapper)
        {
            ComboBox combo = filterPanel.comboBoxMapWindows;
            // IndexOf compares by Equals, so an equal entry already listed is returned instead of
            // the passed object, and updates land on the instance that the combo box and search
            // definitions hold.
            int index = combo.Items.IndexOf(mapper);
            if (index >= 0)
            {
                return (MapperWindowInfo)combo.Items[index];
            }
            // Unknown windows are appended, so a window reported before the list was refreshed
            // still becomes selectable.
            combo.Items.Add(mapper);
            return mapper;
        }

        /// <summary>
        /// Asks the host for the current extent of the map window or selection; its handlers set
        /// it on the entry.
        /// </summary>
        private void RetrieveBBox(MapperWindowInfo mapper)
        {
            // The Selection entry asks for the selection's extent and a host window (positive ID)
            // for its map's extent; None, with ID -1, asks for nothing.
            if (mapper.Equals(FilterPanel.SelectionDummyMapperWindow))
            {
                if (RetrieveSelectionBBox != null)
                {
                    RetrieveSelectionBBox(this, new RetrieveBBoxEventArgs(mapper));
                }
            }
            else if (mapper.ID > 0 && RetrieveMapperBBox != null)
            {
                RetrieveMapperBBox(this, new RetrieveBBoxEventArgs(mapper));
            }
        }

        private void comboBoxMapWindows_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            MapperWindowInfo mapper = filterPanel.comboBoxMapWindows.SelectedItem as MapperWindowInfo;
            // Only host windows are brought to the front; None and Selection have negative IDs.
            if (mapper != null && mapper.ID > 0 && SetMapperWindowAsFront != null)
            {
                SetMapperWindowAsFront(this, new RetrieveBBoxEventArgs(mapper));
            }
        }

        #endregion

        #region Buttons

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {
            if (RetrieveMapperList != null)
            {
                RetrieveMapperList(this, new RetrieveMapperListEventArgs());
            }
        }

        private void buttonSearch_Click(object sender, RoutedEventArgs e)
        {
            Search();
        }

        private void buttonOptions_Click(object sender, RoutedEventArgs e)
        {
            if (ShowOptionsDialogDelegate != null)
            {
                ShowOptionsDialogDelegate();
            }
        }

        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            ShowHelp(HelpIDs.ID_CatalogOverview);
        }

        /// <summary>
        /// Opens the help topic in CatalogBrowser.chm, the one of the UI culture's folder first.
        /// </summary>
        internal static void ShowHelp(string topicId)
        {
            try
            {
                // Looked up beside this assembly, first in a folder named after the UI culture:
                // with culture de-DE, de-DE\CatalogBrowser.chm, otherwise CatalogBrowser.chm
                // beside the assembly itself.
                string folder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string fileName = Path.Combine(Path.Combine(folder, Thread.CurrentThread.CurrentUICulture.Name), "CatalogBrowser.chm");
                if (!File.Exists(fileName))
                {
                    fileName = Path.Combine(folder, "CatalogBrowser.chm");
                }
                // Opens with no parent control, at the topic with this ID.
                System.Windows.Forms.Help.ShowHelp(null, fileName, System.Windows.Forms.HelpNavigator.TopicId, topicId);
            }
            catch (Exception ex)
            {
                // Any exception is reported in a message box instead of reaching the caller.
                MessageBox.Show(string.Format(Properties.Resources.CB_ERRORLAUNCHINGHELP, ex.Message), Properties.Resources.CB_CATALOGBROWSER);
            }
        }

        #endregion
    }
}
