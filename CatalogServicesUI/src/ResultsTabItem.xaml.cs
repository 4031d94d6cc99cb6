/*
 * Holds one server's paging state in ServerInfo and reuses the filter, element set, type names and
 * schema of the results shown to fetch further pages through the browser control. The caller
 * drives UpdateStatusBar: searching true while a request runs, then false once results arrive,
 * which re-enables paging from the server's reported positions. Cancelling goes through
 * GetRecordsHelper, and closing the tab first cancels, then hides bounds, then removes the tab.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CatalogServicesUI
{
    /// <summary>
    /// The results of one search: its records page by page, its paging state and a status line.
    /// A running asynchronous search keeps its helper here so that it can be cancelled.
    /// </summary>
    public partial class ResultsTabItem : TabItem
    {
        private CatalogBrowserUserControl _browser;

        public ResultsTabItem(CatalogBrowserUserControl browser, ServerBrowseInfo serverInfo, SearchDefinition searchDefinition)
        {
            InitializeComponent();
            _browser = browser;
            ServerInfo = serverInfo;
            SearchDefinition = searchDefinition;
            textBlockHeader.Text = serverInfo.Server.Alias;
            resultsView.CatalogBrowserUserControl = browser;
            resultsView.checkBoxFollowMap.Content = Properties.Resources.RV_REFRESHWITHPANZOOM;
        }

        public GetRecordsHelper GetRecordsHelper { get; set; }
        public ServerBrowseInfo ServerInfo { get; private set; }
        public SearchDefinition SearchDefinition { get; private set; }
        public ResultsView ResultsView { get { return resultsView; } }

        /// <summary>
        /// Shows the status text; while a search runs, paging is off and it can be cancelled.
        /// </summary>
        public void UpdateStatusBar(string status, bool searching)
        {
            textBlockStatus.Text = status;
            textBlockStatus.ToolTip = status;
            buttonCancel.Visibility = searching ? Visibility.Visible : Visibility.Collapsed;
            bool paged = !searching && resultsView.SearchResults != null;
            // Previous only when the page does not start at position 1.
            buttonPrevious.IsEnabled = paged && ServerInfo.CurrentStartPosition > 1;
            // For example, with 25 matched and NextRecord 21, Next is enabled; a NextRecord of 0
            // or past the matched count disables it.
            buttonNext.IsEnabled = paged && ServerInfo.NextRecord > 0 && ServerInfo.NextRecord <= ServerInfo.CurrrentNumberOfRecordsMatched;
            if (!searching && resultsView.SearchResults != null)
            {
                // The second number is the last position shown, start + returned - 1; for start 11
                // with 10 returned that is 20.
                textBlockRecords.Text = string.Format(Properties.Resources.CBUC_RECORDS, ServerInfo.CurrentStartPosition,
                    ServerInfo.CurrentStartPosition + ServerInfo.CurrentNumberOfRecordsReturned - 1, ServerInfo.CurrrentNumberOfRecordsMatched);
            }
        }

        private void Page(int startPosition)
        {
            SearchResults results = resultsView.SearchResults;
            // Page size is read again on each request, so a changed setting applies to the next
            // page.
            ServerInfo.MaxRecords = _browser.PageSize;
            ServerInfo.NextRecord = startPosition;
            _browser.GetRecords(ServerInfo, results.ElementSet, results.TypeNames, results.OutputSchema, results.Filter, true);
        }

        private void buttonNext_Click(object sender, RoutedEventArgs e)
        {
            Page(ServerInfo.NextRecord);
        }

        private void buttonPrevious_Click(object sender, RoutedEventArgs e)
        {
            // Clamped to the first record: start 11 with page size 10 gives 1, and start 5 gives
            // max(1, -5) = 1.
            Page(Math.Max(1, ServerInfo.CurrentStartPosition - _browser.PageSize));
        }

        private void buttonCancel_Click(object sender, RoutedEventArgs e)
        {
            // Does nothing when no helper is set.
            if (GetRecordsHelper != null)
            {
                GetRecordsHelper.CancelGetRecordsAsync();
            }
        }

        private void buttonClose_Click(object sender, RoutedEventArgs e)
        {
            // Stops a running search before the tab goes away.
            buttonCancel_Click(sender, e);
            if (resultsView.SearchResults != null)
            {
                resultsView.ListViewShowAllBounds(false);
            }
            ((TabControl)Parent).Items.Remove(this);
        }
    }
}
