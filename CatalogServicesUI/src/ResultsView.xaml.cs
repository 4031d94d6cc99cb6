/*
 * Shows one page of catalog search results as a list, and lets the user step through records, open
 * their details, delete them, and draw or clear their bounds on a map.
 * DisplayRecords(SearchResults) stores the results, points the discovery service at the results'
 * server and rebuilds the list. Each ListViewItem holds an IResultsItem as Content and the
 * record's IRecordViewer as Tag, and every later lookup goes through that Tag. The IRecordBrowser
 * members move within the page and, at a page edge, ask the catalog browser control for the
 * neighbouring page using the ServerInfo positions. CatalogBrowserUserControl must be set before
 * records are shown, because most members call through it.
 */
using Op = LANVARIO.Ogc.Ows.Client.Operation;
using FilterUtilities = LANVARIO.Ogc.Filter.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using LANVARIO.Ogc.Csw.Client;
using SchemaProviderDefinitions;
using LANVARIO.Ogc.Ows;
using System.Windows.Media;

namespace CatalogServicesUI
{
	public partial class ResultsView : UserControl, IRecordBrowser
	{
		/// <summary>
		/// Current page of results. It stays null until DisplayRecords or the SearchResults setter
		/// runs, and several members dereference it without a null check.
		/// </summary>
		SearchResults _results = null;
		Discovery _discovery = new Discovery();
		Manager _manager;
		CatalogBrowserUserControl _catalogBrowserUserControl = null;
		/// <summary>
		/// Set once a Draw request has been forwarded and reset after a ClearAll, so ClearAll
		/// requests reach the map only when something may still be drawn there.
		/// </summary>
		bool _boundsToClear = false;
		/// <summary>
		/// Output schema used for detail requests; null until UpdateDetailOutputSchemas, a schema
		/// menu click or CurrentAs sets it.
		/// </summary>
		string detailsOutputSchema = null;
		/// <summary>
		/// Filled by UpdateDetailOutputSchemas with a Default entry followed by the schemas the
		/// service advertises.
		/// </summary>
		internal ContextMenu detailsOutputSchemaContextMenu = new ContextMenu();

		public ResultsView()
		{
			this.InitializeComponent();

			// The manager is built on the discovery object and is what Delete uses to send delete
			// requests.
			_manager = new Manager(_discovery);
			this.listView.SelectionChanged += listView_SelectionChanged;

			
		}

		public Discovery Discovery
		{
			get
			{
				return _discovery;
			}
			set
			{
				_discovery = value;
			}
		}

		public CatalogBrowserUserControl CatalogBrowserUserControl
		{
			get
			{
				return _catalogBrowserUserControl;
			}
			set
			{
				_catalogBrowserUserControl = value;
			}
		}

		void listView_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
		}

		/// <summary>
		/// The close button's Tag carries its ListViewItem. The item is removed first and, if its
		/// bounds toggle was checked and bounds have been drawn, that record's box is then erased
		/// from the results' mapper window.
		/// </summary>
		private void closeButton_Click(object sender, RoutedEventArgs e)
		{
			ListViewItem item = (sender as Button).Tag as ListViewItem;
			if (item == null)
			{
				return;
			}
			IResultsItem resultsItem = item.Content as IResultsItem;
			((ListView)item.Parent).Items.Remove(item);
			if (resultsItem != null && resultsItem.ViewBoundsToolBar.buttonViewBoundsOnMap.IsChecked == true)
			{
				if (this.CatalogBrowserUserControl.DrawBoundsOnMap != null && _boundsToClear)  
				{
					this.CatalogBrowserUserControl.DrawBoundsOnMap(_results.MapperWindowInfo, resultsItem.ActionsOnRecordToolBar.Record.BoundingBox, DrawBoundsType.Erase);
				}
			}
		}

		/// <summary>
		/// A null server just clears the service. If building the service throws, Service is left
		/// null and the error is rethrown as an ApplicationException whose message names the server
		/// URL and the inner message.
		/// </summary>
		public void ResetDiscoveryService(Server server)
		{
			if (server != null)
			{
				try
				{
					_discovery.Service = new LANVARIO.Ogc.Csw.Client.OGC_Service(server.Url, server.Capabilities, ConfigurationData.TimeoutConfigurationData);
				}
				catch (Exception ex)
				{
					_discovery.Service = null;
					throw new ApplicationException(string.Format(Properties.Resources.RV_ERRORCONNECTINGTO, server.Url, ex.Message), ex);
				}
			}
			else
			{
				_discovery.Service = null;
			}
		}

		/// <summary>
		/// Does nothing when the host control has no DrawBoundsOnMap delegate. The mapper argument
		/// is not used; _results.MapperWindowInfo is always passed on. Draw sets _boundsToClear,
		/// and ClearAll returns early while it is false, then resets it after forwarding. Erase
		/// passes through without changing the flag.
		/// </summary>
		public void DrawBoundsOnMap(MapperWindowInfo mapper, BoundingBox bounds, DrawBoundsType drawType)
		{
			if (this.CatalogBrowserUserControl.DrawBoundsOnMap != null)
			{
				if (drawType == DrawBoundsType.Draw)
				{
					_boundsToClear = true;
				}
				if (drawType == DrawBoundsType.ClearAll && (!_boundsToClear))
				{
					return;
				}
				this.CatalogBrowserUserControl.DrawBoundsOnMap(_results.MapperWindowInfo, bounds, drawType);
				if (drawType == DrawBoundsType.ClearAll)
				{
					_boundsToClear = false;
				}
			}
		}

		public void ClearRecords()
		{
			listView.Items.Clear();
		}


        /// <summary>
        /// Hides the results list and shows the given document in its place. The document is
        /// enabled as well so that its content can be interacted with.
        /// </summary>
        public void ShowMessage(System.Windows.Documents.FlowDocument document)
		{
			dockPanelList.Visibility = Visibility.Collapsed;
			dockPanelMessagePage.Visibility = Visibility.Visible;
			this.messagePage.Document = document;
			this.messagePage.IsEnabled = true;
			this.messagePage.Document.IsEnabled = true;
		}



		/// <summary>
		/// Rebuilds the list with another element set and keeps the selection by position. It
		/// returns early when there are no results, or the search was cancelled, failed or returned
		/// no records. With setSaved the element set also becomes SavedElementSet. A previous index
		/// of -1 is restored as no selection.
		/// </summary>
		public void RedisplayRecords(LANVARIO.Ogc.Csw.ElementSetType elementSet, bool setSaved)
		{
			if (_results == null)
			{
				return;
			}

			if (_results.IsCancelled || _results.IsError || _results.Records == null || _results.Records.Count == 0)
			{
				return;
			}

			int index = listView.SelectedIndex;
			_results.ElementSet = elementSet;
			if (setSaved)
			{
				_results.SavedElementSet = elementSet;
			}
			DisplayRecords();
			listView.SelectedIndex = index;
			listView.ScrollIntoView(listView.SelectedItem);
		}

		/// <summary>
		/// The service is reset first, so a connection failure throws before _results is replaced.
		/// SavedElementSet starts equal to ElementSet. The follow-map check box is enabled only
		/// when a mapper window exists and is not FilterPanel.NoneDummyMapperWindow.
		/// </summary>
		public void DisplayRecords(SearchResults results)
		{
			ResetDiscoveryService(results.ServerInfo.Server);
			dockPanelList.Visibility = Visibility.Visible;
			dockPanelMessagePage.Visibility = Visibility.Collapsed;
			_results = results;
			_results.SavedElementSet = _results.ElementSet;
			this.searchCriteriaDocument.Document = this.CatalogBrowserUserControl.GetSearchCriteriaMessage(results.ServerInfo, results.SearchDefinition);
			this.searchCriteriaDocument.IsEnabled = true;
			this.searchCriteriaDocument.Document.IsEnabled = true;
			checkBoxFollowMap.IsEnabled = results.MapperWindowInfo != null && !results.MapperWindowInfo.Equals(FilterPanel.NoneDummyMapperWindow);

			DisplayRecords();

			scrollViewerList.ScrollToHome();
		}

		/// <summary>
		/// Clears and refills the list from _results.Records, then sends a ClearAll so that bounds
		/// drawn for an earlier page are removed, if any were drawn.
		/// </summary>
		private void DisplayRecords()
		{
			dockPanelList.Visibility = Visibility.Visible;
			dockPanelMessagePage.Visibility = Visibility.Collapsed;
			DisplayMode displayMode = this.CatalogBrowserUserControl.DisplayMode;
			listView.Items.Clear();
			foreach (AbstractRecord record in _results.Records)
			{
				ListViewItem item = new ListViewItem();
				IResultsItem viewer = null;

				// The summary element set gets the summary item layout; every other element set,
				// full included, gets the brief layout.
				if (_results.ElementSet == LANVARIO.Ogc.Csw.ElementSetType.summary)
				{
					viewer = new ResultsItemSummary();
				}
				else
				{
					viewer = new ResultsItemBrief();
				}
				ICatalogServer server = null;

				if (_results.ServerInfo != null)
				{
					server = _results.ServerInfo.Server;

				}

				// The schema factory picks a viewer from the element set name and the raw record.
				// When it returns null the record gets no list item at all.
				IRecordViewer recordViewer = SchemaViewerFactory.GetViewerForRecord(_results.ElementSet.ToString(), record.RawValue, new SchemaInfo(server));

				if (recordViewer != null)
				{
					recordViewer.CatalogServer = server;
					viewer.ViewPanel.Children.Add(recordViewer.UserControl);

					// The record viewer's own background is copied to the list item unless it is
					// null or transparent.
					if (recordViewer.UserControl != null && recordViewer.UserControl.Background != null && recordViewer.UserControl.Background != Brushes.Transparent)
					{
						viewer.Background = recordViewer.UserControl.Background;
					}

					item.Content = viewer;
					item.Tag = recordViewer;
					listView.Items.Add(item);
					viewer.ActionsOnRecordToolBar.Visibility = Visibility.Visible;
					viewer.ActionsOnRecordToolBar.ResultsView = this;
					// The bounds delegates are wired only when the search used a map window other
					// than FilterPanel.NoneDummyMapperWindow, so the toolbars cannot draw when
					// there is no map.
					if (_results.SearchDefinition != null && _results.SearchDefinition.FilterDefinition.MapWindowName != FilterPanel.NoneDummyMapperWindow.Name)
					{
						viewer.ActionsOnRecordToolBar.DrawBoundsOnMap = DrawBoundsOnMap;
						viewer.ViewBoundsToolBar.DrawBoundsOnMap = DrawBoundsOnMap;
					}
					viewer.ActionsOnRecordToolBar.NarrowMode = this.CatalogBrowserUserControl.DisplayMode == DisplayMode.Narrow;
					viewer.ActionsOnRecordToolBar.RecordBrowser = this;
					viewer.ActionsOnRecordToolBar.UrlLauncher = this.CatalogBrowserUserControl;
					viewer.ActionsOnRecordToolBar.HasMap = _results.MapperWindowInfo != null;
					viewer.ActionsOnRecordToolBar.Record = recordViewer;
					viewer.ViewBoundsToolBar.Record = recordViewer;
					viewer.ViewBoundsToolBar.HasMap = _results.MapperWindowInfo != null;
				}
			}
			DrawBoundsOnMap(_results.MapperWindowInfo, null, DrawBoundsType.ClearAll);
		}

		/// <summary>
		/// Matches by reference against each item's Tag and selects and scrolls to the first match;
		/// nothing changes when no item matches.
		/// </summary>
		public void ListViewSelectByRecord(IRecordViewer record)
		{
			foreach (ListViewItem item in listView.Items)
			{
				IRecordViewer viewer = item.Tag as IRecordViewer;

				if (viewer != null)
				{
					if (viewer == record)
					{
						listView.SelectedItem = item;
						listView.ScrollIntoView(item);
						break;
					}
				}
			}
		}

		/// <summary>
		/// Removes the first item whose Tag is the same viewer instance, if there is one.
		/// </summary>
		public void ListViewRemoveByRecord(IRecordViewer record)
		{
			ListViewItem theItem = null;
			foreach (ListViewItem item in listView.Items)
			{
				if (item.Tag as IRecordViewer == record)
				{
					theItem = item;
					break;
				}
			}
			if (theItem != null)
			{
				listView.Items.Remove(theItem);
			}
		}

		/// <summary>
		/// Moves the selection back one item. It returns null, leaving the selection alone, when
		/// the first item is selected or nothing is (-1 - 1 &lt; 0).
		/// </summary>
		public IRecordViewer GetPrevious()
		{
			int index = listView.SelectedIndex;

			if (index - 1 < 0)
			{
				return null;

			}
			else
			{
				listView.SelectedIndex = index - 1;
				listView.ScrollIntoView(listView.SelectedItem);
				return (listView.SelectedItem as ListViewItem).Tag as IRecordViewer;
			}
		}

		/// <summary>
		/// Selects the first item; when no item ends up selected it returns null.
		/// </summary>
		public IRecordViewer GetFirst()
		{
			listView.SelectedIndex = 0;
			
            listView.ScrollIntoView(listView.SelectedItem);
			ListViewItem item = listView.SelectedItem as ListViewItem;
			return item == null ? null : item.Tag as IRecordViewer;
		}

		/// <summary>
		/// Selects the last item (index Count - 1) and returns its viewer, or null when nothing
		/// ends up selected.
		/// </summary>
		public IRecordViewer GetLast()
		{
			
            listView.SelectedIndex = listView.Items.Count - 1;
            listView.ScrollIntoView(listView.SelectedItem);
			ListViewItem item = listView.SelectedItem as ListViewItem;
			return item == null ? null : item.Tag as IRecordViewer;
		}

		/// <summary>
		/// With nothing selected, index -1 becomes 0, so the first item is selected unless the list
		/// is empty. It returns null when the last item is already selected.
		/// </summary>
		public IRecordViewer GetNext()
		{
			int index = listView.SelectedIndex;

			if (index + 1 >= listView.Items.Count)
			{
				return null;
			}
			else
			{
				listView.SelectedIndex = index + 1;
				listView.ScrollIntoView(listView.SelectedItem);
				return (listView.SelectedItem as ListViewItem).Tag as IRecordViewer;
			}
		}

		/// <summary>
		/// Null while no results are loaded.
		/// </summary>
		public ServerBrowseInfo ServerInfo
		{
			get
			{
				if (_results != null)
				{
					return _results.ServerInfo;
				}
				else
				{
					return null;
				}
			}
		}

		public SearchResults SearchResults
		{
			get
			{
				return _results;
			}
			set
			{
				_results = value;
			}
		}

		/// <summary>
		/// Opens the detail view for the selected record using the remembered output schema. A
		/// bounds delegate is passed only when the search used a real map window. Any non-empty
		/// status report goes to the results tab's status bar, and any exception is shown in a
		/// message box. The event arguments are not used, which lets the Enter key handler pass
		/// null.
		/// </summary>
		private void listView_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
		{
			try
			{
				ListView listView = this.listView;
				if (listView.SelectedItem == null)
				{
					return;
				}
				IRecordViewer recordViewer = (listView.SelectedItem as ListViewItem).Tag as IRecordViewer;
				if (recordViewer == null)
				{
					return;
				}

				String statusReport = "";
				recordViewer.DetailOutputSchema = detailsOutputSchema;
                DrawBoundsOnMapDelegate drawBoundsOnMap = null;
				if (_results.SearchDefinition != null && _results.SearchDefinition.FilterDefinition.MapWindowName != FilterPanel.NoneDummyMapperWindow.Name)
				{
					drawBoundsOnMap = DrawBoundsOnMap;
				}
                CatalogBrowserUserControl.ShowDetailRecord(_discovery, recordViewer, this, this.CatalogBrowserUserControl.SetWindowOwner, drawBoundsOnMap, this.CatalogBrowserUserControl, true, out statusReport);
				if (_results != null && _results.Tab != null && !string.IsNullOrEmpty(statusReport))
				{
                    _results.Tab.UpdateStatusBar(statusReport, false);
				}
			}
			catch (Exception ex)
			{
                MessageBox.Show(ex.Message, Properties.Resources.CB_CATALOGBROWSER, MessageBoxButton.OK, MessageBoxImage.Information);
			}
		}

		/// <summary>
		/// Enter opens details as a double-click does. Handled stays false so the key still reaches
		/// other handlers.
		/// </summary>
		private void listView_KeyDown(object sender, System.Windows.Input.KeyEventArgs e)
		{
			if (e.Key == System.Windows.Input.Key.Enter)
			{
				listView_MouseDoubleClick(sender, null);
			}
			e.Handled = false;
		}


		/// <summary>
		/// Does the same as the double-click handler but has no try/catch, so errors reach the
		/// caller, for example a schema menu click.
		/// </summary>
		void IRecordBrowser.ViewDetails()
		{
			ListView listView = this.listView;
			ListViewItem item = listView.SelectedItem as ListViewItem;
			if (item == null)
			{
				return;
			}
            IRecordViewer recordViewer = item.Tag as IRecordViewer;
            recordViewer.DetailOutputSchema = detailsOutputSchema;

			String statusReport = "";
			DrawBoundsOnMapDelegate drawBoundsOnMap = null;
			if (_results.SearchDefinition != null && _results.SearchDefinition.FilterDefinition.MapWindowName != FilterPanel.NoneDummyMapperWindow.Name)
			{
				drawBoundsOnMap = DrawBoundsOnMap;
			}
            CatalogBrowserUserControl.ShowDetailRecord(_discovery, recordViewer, this, this.CatalogBrowserUserControl.SetWindowOwner, drawBoundsOnMap, this.CatalogBrowserUserControl, true, out statusReport);
			if (_results != null && _results.Tab != null && !String.IsNullOrEmpty(statusReport))
			{
                _results.Tab.UpdateStatusBar(statusReport, false);
			}
		}

    
        /// <summary>
        /// Fetches the selected record's details in the given schema and remembers that schema for
        /// later detail views. Returns null when nothing is selected.
        /// </summary>
        IRecordViewer IRecordBrowser.CurrentAs(string outputSchema)
        {
            ListView listView = this.listView;
            if (listView.SelectedItem == null)
            {
                return null;
            }
            IRecordViewer recordViewer = (listView.SelectedItem as ListViewItem).Tag as IRecordViewer;
            recordViewer.DetailOutputSchema = outputSchema;
            detailsOutputSchema = outputSchema;

            String statusReport;
            IRecordViewer result = CatalogBrowserUserControl.GetDetailRecord(_discovery, recordViewer, out statusReport);

            if (_results != null && _results.Tab != null && !string.IsNullOrEmpty(statusReport))
            {
                _results.Tab.UpdateStatusBar(statusReport, false);
            }
            return result;
        }

		/// <summary>
		/// Fetches the selected record's details in the remembered schema, reporting any status
		/// text on the results tab.
		/// </summary>
		IRecordViewer IRecordBrowser.Current
		{
			get
			{
                ListView listView = this.listView;
                if (listView.SelectedItem == null)
                {
                    return null;
                }

				IRecordViewer recordViewer = (listView.SelectedItem as ListViewItem).Tag as IRecordViewer;
                recordViewer.DetailOutputSchema = detailsOutputSchema;

                String statusReport;
                IRecordViewer result = CatalogBrowserUserControl.GetDetailRecord(_discovery, recordViewer, out statusReport);

                if (_results != null && _results.Tab != null && !string.IsNullOrEmpty(statusReport))
                {
                    _results.Tab.UpdateStatusBar(statusReport, false);
                }
                return result;
			}
		}

		bool IRecordBrowser.SupportsNextPrev()
		{
			return true;
		}

		/// <summary>
		/// Within the page it only moves the selection. At the page's last item it compares
		/// NextRecord with the matched count; with 25 matched and NextRecord 26 it reports the last
		/// record. Otherwise it fetches the next page and selects its first item. It returns false
		/// when nothing is selected, at the end, or on an error.
		/// </summary>
		bool IRecordBrowser.Next()
		{
			ListView listView = this.listView;
			ListViewItem item = listView.SelectedItem as ListViewItem;
			if (item == null)
			{
				return false;
			}


			try
			{
				if (GetNext() != null)	// was not last item on current page
				{
					return true;
				}
				else if (this.ServerInfo.NextRecord <= 0 || this.ServerInfo.NextRecord > this.ServerInfo.CurrrentNumberOfRecordsMatched)
				{						// at end of server response
					MessageBox.Show(Properties.Resources.RV_LASTRECORD, Properties.Resources.CB_CATALOGBROWSER, MessageBoxButton.OK, MessageBoxImage.Information);
				}
				else
				{
					// otherwise get the next set of records
					_catalogBrowserUserControl.GetRecords(ServerInfo, _results.ElementSet, _results.TypeNames, _results.OutputSchema, _results.Filter, false);
					GetFirst();
					return true;
				}


			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Properties.Resources.CB_CATALOGBROWSER, MessageBoxButton.OK, MessageBoxImage.Information);
			}
			return false;

		}




		/// <summary>
		/// Within the page it only moves the selection. At the page's first item it reports the
		/// first record when the page starts at position 1 or earlier, and otherwise fetches the
		/// previous page. It returns false when nothing is selected, at the start, or on an error.
		/// </summary>
		bool IRecordBrowser.Previous()
		{
			ListView listView = this.listView;
			ListViewItem item = listView.SelectedItem as ListViewItem;
			if (item == null)
			{
				return false;
			}


			try
			{
				if (GetPrevious() != null)
				{
					return true;
				}
				else if (this.ServerInfo.CurrentStartPosition <= 1)
				{
					MessageBox.Show(Properties.Resources.RV_FIRSTRECORD, Properties.Resources.CB_CATALOGBROWSER, MessageBoxButton.OK, MessageBoxImage.Information);
				}
				else
				{
					// The page size shown in the combo box wins over the stored MaxRecords when it is
					// a positive number. Stepping back uses the new size, e.g. start 21 with page
					// size 10 requests from 11.
					int number;
			        if (int.TryParse(_catalogBrowserUserControl.comboBoxPageSize.Text, out number) && number > 0)
			        {
			            this.ServerInfo.MaxRecords = number;
			        }
					// NextRecord is set before GetRecords so the request starts one page earlier, but
					// not before the first record; the record just before the old first one is then
					// selected.
					int oldStart = this.ServerInfo.CurrentStartPosition;
					int start = Math.Max(1, oldStart - this.ServerInfo.MaxRecords);
					this.ServerInfo.NextRecord = start;
					_catalogBrowserUserControl.GetRecords(ServerInfo, _results.ElementSet, _results.TypeNames, _results.OutputSchema, _results.Filter, false);
					// Selects the record just before the old first one: with oldStart 21 and page
					// size 10, start is 11 and index 9, the last of the new page; with oldStart 6,
					// start is 1 and index 4.
					listView.SelectedIndex = oldStart - start - 1;
					listView.ScrollIntoView(listView.SelectedItem);
					return true;

				}


			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Properties.Resources.CB_CATALOGBROWSER, MessageBoxButton.OK, MessageBoxImage.Information);
			}
			return false;

		}

		/// <summary>
		/// Editing is reported as not supported by this browser.
		/// </summary>
		bool IRecordBrowser.CanEditRecord()
		{
			return false;
		}

		void IRecordBrowser.Save(IRecordViewer record, string newXml)
		{
		}

		/// <summary>
		/// Builds the record's SchemaInfo from its catalog server when it has none, then asks the
		/// factory for an editor. Returns null, after telling the user, when no editor exists for
		/// the record's output schema.
		/// </summary>
		IRecordViewer IRecordBrowser.GetEditor()
		{
			ListView listView = this.listView;
			ListViewItem item = listView.SelectedItem as ListViewItem;
			if (item == null)
			{
				return null;
			}


			IRecordViewer recordViewer = item.Tag as IRecordViewer;
			if (recordViewer.SchemaInfo == null)
			{
				recordViewer.SchemaInfo = new SchemaInfo(recordViewer.CatalogServer);
			}
			IRecordViewer viewer = SchemaViewerFactory.GetEditorForRecord(recordViewer, recordViewer.SchemaInfo);

			if (viewer == null)
			{
				MessageBox.Show(String.Format(Properties.Resources.RV_NOEDITORFOUND, recordViewer.OutputSchema),
					Properties.Resources.CB_CATALOGBROWSER, MessageBoxButton.OK, MessageBoxImage.Information);
				return null;
			}
			try
			{
				viewer.CatalogServer = recordViewer.CatalogServer;

				return viewer;
			}
			catch (Exception ex)
			{
				MessageBox.Show(ex.Message, Properties.Resources.CB_CATALOGBROWSER, MessageBoxButton.OK, MessageBoxImage.Information);
			}
			return null;
		}

		/// <summary>
		/// Deletes only a record that has an ID, and only after the user confirms. The request
		/// sends a single PropertyIsEqualTo filter on Identifier by POST. A count of 0 counts as a
		/// failure, as does any exception. On success the list item is removed and the count is
		/// placed before the success text.
		/// </summary>
		bool IRecordBrowser.Delete()
		{
			ListView listView = this.listView;
			ListViewItem item = listView.SelectedItem as ListViewItem;
			if (item == null)
			{
				return false;
			}


			IRecordViewer recordViewer = item.Tag as IRecordViewer;
            if (recordViewer.ID != null)
            {
                if (MessageBox.Show(Properties.Resources.RV_CONFIRMDELETEMESSAGE, Properties.Resources.RV_CONFIRMDELETE,
               MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
                {
                    string sError = null;
                    int deleted = 0;
                    try
                    {
                        LANVARIO.Ogc.Filter.IFilter filter = FilterUtilities.CreatePropertyIsEqualToFilter(recordViewer.ID, "Identifier", null);
                        deleted = _manager.DeleteByFilter(LANVARIO.Ogc.Ows.Client.ProtocolMethod.Post, new LANVARIO.Ogc.Filter.IFilter[] { filter });
                        if (deleted == 0)
                        {
                            sError = Properties.Resources.RV_NORECORDSDELETED;
                        }
                    }
                    catch (Exception ex)
                    {
                        sError = ex.Message;
                    }
                    if (sError == null)
                    {
                        ListViewRemoveByRecord(recordViewer);
                        MessageBox.Show(deleted + Properties.Resources.RV_DELETESUCCESS, Properties.Resources.RV_DELETESUCCEEDED, MessageBoxButton.OK, MessageBoxImage.Information);
                        return true;
                    } else {
                        MessageBox.Show(sError, Properties.Resources.RV_DELETEFAILED, MessageBoxButton.OK, MessageBoxImage.Information);
                        return false;
                    }
                }
                else
                {
                    return false;
                }
            }
            else
            {
                return false;
            }
		}

		/// <summary>
		/// Rebuilds the schema menu: a Default entry first, then one entry per OutputSchema value
		/// of GetRecordById, or of GetRecords when GetRecordById is not offered. Errors while
		/// reading the values are ignored, which leaves only the Default entry and whatever was
		/// added before the error.
		/// </summary>
		public void UpdateDetailOutputSchemas(Server server, OGC_Service service, string defaultOutputSchema)
		{
			detailsOutputSchemaContextMenu.Items.Clear();
			MenuItem menuItem = new MenuItem();
			menuItem.Header = Properties.Resources.CB_DEFAULT;
			menuItem.Click += new RoutedEventHandler(outputSchemaMenuItem_Click);
			detailsOutputSchemaContextMenu.Items.Add(menuItem);
            Op operation = service.SupportsOperation("GetRecordById");
            if (operation == null)
            {
                operation = service.SupportsOperation("GetRecords");
            }
            if (operation != null)
			{
                try
                {
                    foreach (string outputSchema in service.OperationParameterValues(operation, "OutputSchema"))
                    {
                        menuItem = new MenuItem();
                        menuItem.Header = outputSchema;
                        menuItem.Click += new RoutedEventHandler(outputSchemaMenuItem_Click);
                        detailsOutputSchemaContextMenu.Items.Add(menuItem);
                    }
                }
                catch (Exception)
                {
                }
			}
			// A server-specific default takes priority over the argument. When the argument is the
			// Default label and the server has no default, the current schema is left as it was.
			if (defaultOutputSchema != Properties.Resources.CB_DEFAULT)
			{
				detailsOutputSchema = defaultOutputSchema;
			}
            if (!(string.IsNullOrEmpty(server.DefaultGetRecordByIDOutputSchema)))
			{
				detailsOutputSchema = server.DefaultGetRecordByIDOutputSchema;
			}
		}

		/// <summary>
		/// The entry's header text becomes the schema, including the Default label itself, and
		/// details are reopened at once for the selected record.
		/// </summary>
		private void outputSchemaMenuItem_Click(object sender, RoutedEventArgs e)
		{
			
			MenuItem menuItem = sender as MenuItem;
			if (menuItem != null)
			{
				detailsOutputSchema = menuItem.Header.ToString();
				((IRecordBrowser)this).ViewDetails();
			}

		}

		private void Expander_Expanded(object sender, RoutedEventArgs e)
		{
			messagePageExpander.Visibility = Visibility.Visible;
			messagePageExpander.IsEnabled = true;
		}

		private void Expander_Collapsed(object sender, RoutedEventArgs e)
		{
			messagePageExpander.Visibility = Visibility.Collapsed;
			messagePageExpander.IsEnabled = false;
		}

		private void showAllBounds_Click(object sender, RoutedEventArgs e)
		{
			ListViewShowAllBounds(true);
		}

		private void clearAllBounds_Click(object sender, RoutedEventArgs e)
		{
			ListViewShowAllBounds(false);
		}

		/// <summary>
		/// Sets every record's bounds toggle. Unchecking also sends a ClearAll; its null mapper is
		/// harmless because DrawBoundsOnMap always uses the results' mapper window.
		/// </summary>
		public void ListViewShowAllBounds(bool check)
		{
			foreach (ListViewItem item in listView.Items)
			{
				if (item.Tag is IRecordViewer)
				{
					IResultsItem resultsItem = item.Content as IResultsItem;
					if (resultsItem != null)
					{
						resultsItem.ViewBoundsToolBar.buttonViewBoundsOnMap.IsChecked = check;
					}
				}
			}
			if (!check)
			{
				DrawBoundsOnMap(null, null, DrawBoundsType.ClearAll);
			}
		}

		private void buttonViewAllBoundsOnMap_Click(object sender, RoutedEventArgs e)
		{
		}

		/// <summary>
		/// Scrolls the outer scroll viewer by the wheel delta, so a positive delta (wheel moved up)
		/// lowers the offset and moves the view up.
		/// </summary>
		private void listView_PreviewMouseWheel(object sender, System.Windows.Input.MouseWheelEventArgs e)
		{
			scrollViewerList.ScrollToVerticalOffset(scrollViewerList.VerticalOffset - e.Delta);
		}
	}

}
