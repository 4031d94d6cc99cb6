using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using SchemaProviderDefinitions;

namespace CatalogServicesUI
{
    /// <summary>
    /// The actions of one result record: view its details (in the server's default or a chosen
    /// output schema), open its distribution links, delete it.
    /// </summary>
    public partial class ActionsOnRecord : UserControl
    {
        private IRecordViewer _record;

        public ActionsOnRecord()
        {
            InitializeComponent();
        }

        public ResultsView ResultsView { get; set; }
        public DrawBoundsOnMapDelegate DrawBoundsOnMap { get; set; }
        public IRecordBrowser RecordBrowser { get; set; }
        public IDistributionInfoLauncher UrlLauncher { get; set; }
        public bool HasMap { get; set; }

        /// <summary>
        /// Narrow layouts put the buttons in a row under the record instead of a column beside it.
        /// </summary>
        public bool NarrowMode
        {
            set
            {
                DockPanel.SetDock(this, value ? Dock.Bottom : Dock.Right);
                stackPanel.Orientation = value ? Orientation.Horizontal : Orientation.Vertical;
            }
        }

        public IRecordViewer Record
        {
            get { return _record; }
            set
            {
                _record = value;
                IEnumerator<IDistributionInfo> options = value == null ? null : value.DistributionOptions;
                buttonOpen.IsEnabled = options != null && options.MoveNext();
            }
        }

        private void buttonView_Click(object sender, RoutedEventArgs e)
        {
            ResultsView.ListViewSelectByRecord(_record);
            RecordBrowser.ViewDetails();
        }

        // The menu lists the output schemas of the server; choosing one shows the selected record.
        private void buttonViewAs_Click(object sender, RoutedEventArgs e)
        {
            ResultsView.ListViewSelectByRecord(_record);
            ContextMenu menu = ResultsView.detailsOutputSchemaContextMenu;
            menu.PlacementTarget = buttonViewAs;
            menu.IsOpen = true;
        }

        private void buttonOpen_Click(object sender, RoutedEventArgs e)
        {
            ShowDistributionOptions(buttonOpen, _record, UrlLauncher);
        }

        private void buttonDelete_Click(object sender, RoutedEventArgs e)
        {
            ResultsView.ListViewSelectByRecord(_record);
            RecordBrowser.Delete();
        }

        /// <summary>
        /// Launches the record's only link, or offers its links in a menu. The launcher's action
        /// code 0 means a web page, which is launched; 1 means a downloadable archive, which can
        /// also be saved.
        /// </summary>
        internal static void ShowDistributionOptions(FrameworkElement target, IRecordViewer record, IDistributionInfoLauncher launcher)
        {
            ContextMenu menu = new ContextMenu();
            IEnumerator<IDistributionInfo> options = record.DistributionOptions;
            while (options != null && options.MoveNext())
            {
                IDistributionInfo info = options.Current;
                string name = string.IsNullOrEmpty(info.Name) ? info.Url : info.Name;
                int action = launcher.GetActions(info);
                AddLaunchItem(menu, (action == 0 ? Properties.Resources.DO_LAUNCH : Properties.Resources.DO_OPEN) + " " + name, info, record, launcher, false);
                if (action == 1)
                {
                    AddLaunchItem(menu, Properties.Resources.DO_SAVEAS + " " + name, info, record, launcher, true);
                }
            }
            if (menu.Items.Count == 1)
            {
                ((MenuItem)menu.Items[0]).RaiseEvent(new RoutedEventArgs(MenuItem.ClickEvent));
            }
            else if (menu.Items.Count > 1)
            {
                menu.PlacementTarget = target;
                menu.IsOpen = true;
            }
        }

        private static void AddLaunchItem(ContextMenu menu, string header, IDistributionInfo info, IRecordViewer record, IDistributionInfoLauncher launcher, bool saveOnly)
        {
            MenuItem item = new MenuItem();
            item.Header = header;
            item.ToolTip = info.Url;
            item.Click += new LaunchAction(info, record, launcher, saveOnly).Click;
            menu.Items.Add(item);
        }

        /// <summary>
        /// Launches one link of a record when its menu item is clicked.
        /// </summary>
        private class LaunchAction
        {
            private IDistributionInfo _info;
            private IRecordViewer _record;
            private IDistributionInfoLauncher _launcher;
            private bool _saveOnly;

            public LaunchAction(IDistributionInfo info, IRecordViewer record, IDistributionInfoLauncher launcher, bool saveOnly)
            {
                _info = info;
                _record = record;
                _launcher = launcher;
                _saveOnly = saveOnly;
            }

            public void Click(object sender, RoutedEventArgs e)
            {
                _launcher.LaunchUrl(_info, _record, _saveOnly);
            }
        }
    }
}
