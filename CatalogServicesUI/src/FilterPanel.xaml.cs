/*
 * Collects the search criteria and turns them into a SearchDefinition. Choosing a catalog reads
 * its capabilities for the record types and the SupportedISOQueryables constraint; choosing a
 * record type then asks SchemaViewerFactory for search semantics, which enable or disable the text
 * field check boxes and the date types. GetSearchDefinition reads all controls at once and uses
 * only the fields and date type left enabled. The map window list is kept by
 * CatalogBrowserUserControl, which also sets the shared Selection entry's extent.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Controls;
using LANVARIO.Ogc.Csw;
using LANVARIO.Ogc.Csw.Client;
using LANVARIO.Ogc.Ows.Client;
using SchemaProviderDefinitions;

namespace CatalogServicesUI
{
    /// <summary>
    /// The search criteria: catalog, text and the fields it is looked for in, a date range, the
    /// map window or selection whose extent bounds the search, record type, element set and sort.
    /// The fields and dates offered are those that the catalog's search semantics know.
    /// </summary>
    public partial class FilterPanel : UserControl
    {
        /// <summary>
        /// "No area" and "the selection" entries of the map window list; host map windows have
        /// positive IDs.
        /// </summary>
        public static readonly MapperWindowInfo NoneDummyMapperWindow = new MapperWindowInfo(-1, Properties.Resources.CB_NONE);
        /// <summary>
        /// Both entries are static, so every panel shares them and the extent set on Selection;
        /// their negative IDs keep them from being treated as host windows.
        /// </summary>
        public static readonly MapperWindowInfo SelectionDummyMapperWindow = new MapperWindowInfo(-2, Properties.Resources.CB_SELECTION);

        /// <summary>
        /// Set by comboBoxRecordTypes_SelectionChanged and copied into each filter, so filters use
        /// the semantics of the record type last chosen.
        /// </summary>
        private ISearchSemanticsDictionary _semantics;
        /// <summary>
        /// Reset for every catalog and read by comboBoxRecordTypes_SelectionChanged, which runs
        /// when the record type list is replaced, so it is set before that list is.
        /// </summary>
        private NamedWithValues _isoQueryables;

        public FilterPanel()
        {
            InitializeComponent();
            // The None item comes first, so index 0 means no sort.
            comboBoxSortBy.Items.Add(SortOptionsSelectableItem.SortOptionsNone);
            foreach (SortOptions option in new SortOptions[] { SortOptions.Identifier, SortOptions.Title, SortOptions.Abstract, SortOptions.Modified })
            {
                comboBoxSortBy.Items.Add(new SortOptionsSelectableItem(option));
            }
            comboBoxSortBy.SelectedIndex = 0;
            // Called directly with no server chosen yet, which lists csw:Record alone and so sets
            // the semantics and enabled states before any catalog is picked.
            comboBoxServers_SelectionChanged(null, null);
        }

        public Servers Servers
        {
            set { comboBoxServers.ItemsSource = value; }
        }

        public Server SelectedServer
        {
            get { return comboBoxServers.SelectedItem as Server; }
            set { comboBoxServers.SelectedItem = value; }
        }

        public string SearchText
        {
            set { textBoxSearch.Text = value; }
        }

        /// <summary>
        /// The record types come from the catalog's capabilities (csw:Record when it names none).
        /// </summary>
        private void comboBoxServers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Server server = SelectedServer;
            List<string> typeNames = new List<string>();
            _isoQueryables = null;
            using (new Utilities.WaitCursor())
            {
                CswCapabilities capabilities = server == null ? null : server.Capabilities;
                if (capabilities != null)
                {
                    OGC_Service service = new OGC_Service(server.Url, capabilities, ConfigurationData.TimeoutConfigurationData);
                    Operation operation = service.SupportsOperation("GetRecords");
                    // Type names come from the values of the GetRecords operation's typeNames
                    // parameter.
                    typeNames.AddRange(service.OperationParameterValues(operation, "typeNames"));
                    if (operation != null)
                    {
                        foreach (NamedWithValues constraint in operation.Constraints)
                        {
                            // Only the first constraint with this name is kept.
                            if (_isoQueryables == null && constraint.Name == "SupportedISOQueryables")
                                _isoQueryables = constraint;
                        }
                    }
                }
            }
            // A catalog without capabilities or listed types falls back to csw:Record.
            if (typeNames.Count == 0)
            {
                typeNames.Add("csw:Record");
            }
            comboBoxRecordTypes.ItemsSource = typeNames;
            // Selecting the first type of the new list raises
            // comboBoxRecordTypes_SelectionChanged, which reads the queryables just gathered.
            comboBoxRecordTypes.SelectedIndex = 0;
        }

        /// <summary>
        /// Search semantics are asked for by record type and by the server's type; fields and dates
        /// that they leave empty cannot be chosen.
        /// </summary>
        private void comboBoxRecordTypes_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // Keys go in order record type, then server type, for example csw:Record followed by
            // the server's Type when that is not empty.
            List<string> keys = new List<string>();
            if (comboBoxRecordTypes.SelectedItem != null)
            {
                keys.Add((string)comboBoxRecordTypes.SelectedItem);
            }
            if (SelectedServer != null && !string.IsNullOrEmpty(SelectedServer.Type))
            {
                keys.Add(SelectedServer.Type);
            }
            _semantics = SchemaViewerFactory.GetSearchSemantics(keys, _isoQueryables);
            // A semantic with no mapped property disables its check box or date item;
            // GetSearchDefinition then ignores it even when checked or selected.
            checkBoxTitle.IsEnabled = _semantics[SearchSemantic.Title].Count > 0;
            checkBoxAbstract.IsEnabled = _semantics[SearchSemantic.Abstract].Count > 0;
            checkBoxKeyword.IsEnabled = _semantics[SearchSemantic.Keyword].Count > 0;
            foreach (ComboBoxItem item in comboBoxDateType.Items)
            {
                item.IsEnabled = _semantics[(SearchSemantic)item.Tag].Count > 0;
            }
        }

        /// <summary>
        /// The search as the panel defines it, or null (with a message) when no catalog is chosen.
        /// </summary>
        internal SearchDefinition GetSearchDefinition()
        {
            Server server = SelectedServer;
            if (server == null)
            {
                MessageBox.Show(Properties.Resources.FP_SERVERSELECTIONERROR, Properties.Resources.CB_CATALOGBROWSER, MessageBoxButton.OK, MessageBoxImage.Information);
                return null;
            }
            FilterDefinition filter = new FilterDefinition();
            filter.Semantics = _semantics;
            filter.SearchText = textBoxSearch.Text;
            AddTextSemantic(filter, checkBoxTitle, SearchSemantic.Title);
            AddTextSemantic(filter, checkBoxAbstract, SearchSemantic.Abstract);
            AddTextSemantic(filter, checkBoxKeyword, SearchSemantic.Keyword);
            ComboBoxItem dateType = (ComboBoxItem)comboBoxDateType.SelectedItem;
            // A disabled date type leaves the date semantic and both dates unset in the filter.
            if (dateType.IsEnabled)
            {
                filter.DateSemantic = (SearchSemantic)dateType.Tag;
                filter.DateFrom = datePickerFrom.SelectedDate;
                filter.DateTo = datePickerTo.SelectedDate;
            }
            // With nothing selected the None entry is used, so the definition always holds a map
            // window entry.
            filter.MapperWindowInfo = comboBoxMapWindows.SelectedItem as MapperWindowInfo ?? NoneDummyMapperWindow;
            filter.SpatialOperator = (SpatialOperatorSelectableEnum)((ComboBoxItem)comboBoxSpatialOperator.SelectedItem).Tag;

            SearchDefinition definition = new SearchDefinition(filter);
            definition.Server = server;
            // One record type only: the one chosen.
            definition.TypeNames = new Collection<string>();
            definition.TypeNames.Add((string)comboBoxRecordTypes.SelectedItem);
            definition.ElementSet = (ElementSetType)((ComboBoxItem)comboBoxDisplayAs.SelectedItem).Tag;
            definition.SortOption = ((SortOptionsSelectableItem)comboBoxSortBy.SelectedItem).SortOption;
            return definition;
        }

        private static void AddTextSemantic(FilterDefinition filter, CheckBox checkBox, SearchSemantic semantic)
        {
            // Disabled check boxes count as unchecked, so a box ticked for an earlier catalog does
            // not add a field this one cannot search.
            if (checkBox.IsEnabled && checkBox.IsChecked == true)
            {
                filter.TextSemantics.Add(semantic);
            }
        }
    }
}
