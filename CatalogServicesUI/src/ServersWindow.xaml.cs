/*
 * Edits a Servers list that is bound straight to the list view, so each add, remove and put-back
 * changes the caller's own collection at once. Selecting a row copies its alias and URL into the
 * text boxes, and Add and Edit read them back once CheckFields passes. Edit and Set Default change
 * servers in place, then call PutBack so the collection raises a change. Servers must be set
 * before any button is used, because every handler reads _servers.
 */
using System;
using System.Windows;
using System.Windows.Controls;

namespace CatalogServicesUI
{
    /// <summary>
    /// Edits the user's catalog server list in place: add, change, remove, and choose the default
    /// (data) catalog. The caller writes the list back when CheckForModifications is true.
    /// </summary>
    public partial class ServersWindow : Window
    {
        private Servers _servers;
        /// <summary>
        /// Set by each successful add, edit, remove and default change, and never cleared within
        /// this window.
        /// </summary>
        private bool _modified;

        public ServersWindow()
        {
            InitializeComponent();
        }

        public Servers Servers
        {
            get { return _servers; }
            set
            {
                _servers = value;
                // The same instance is bound, not a copy, so edits here reach the caller's list
                // directly.
                listViewServers.ItemsSource = value;
            }
        }

        public bool CheckForModifications()
        {
            return _modified;
        }

        private Server SelectedServer
        {
            get { return listViewServers.SelectedItem as Server; }
        }

        private void listViewServers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            Server server = SelectedServer;
            // With no selection the fields are emptied, and the Test URL status is cleared so it
            // never describes a different server.
            textBoxAlias.Text = server == null ? "" : server.Alias;
            textBoxUrl.Text = server == null ? "" : server.Url;
            textBlockStatus.Text = "";
        }

        /// <summary>
        /// Both fields are required, and an alias names one server only.
        /// </summary>
        private bool CheckFields(Server server)
        {
            // The alias is trimmed and later compared ignoring case, so " main " and "Main" count
            // as the same alias.
            string alias = textBoxAlias.Text.Trim();
            if (alias.Length == 0 || textBoxUrl.Text.Trim().Length == 0)
            {
                MessageBox.Show(this, Properties.Resources.ESLW_FIELD_REQUIRED_MESSAGE, Properties.Resources.ESLW_FIELD_REQUIRED_TITLE, MessageBoxButton.OK, MessageBoxImage.Warning);
                return false;
            }
            foreach (Server other in _servers)
            {
                // Edit passes the server being changed, so keeping its own alias passes; Add
                // passes null, so every server is compared. Library catalogs use their URL as
                // alias, so an alias equal to such a URL is refused.
                if (other != server && string.Equals(other.Alias, alias, StringComparison.OrdinalIgnoreCase))
                {
                    MessageBox.Show(this, string.Format(Properties.Resources.ESLW_DUPLICATESERVERALIASERROR, alias), Properties.Resources.ESLW_DUPLICATESERVERALIAS, MessageBoxButton.OK, MessageBoxImage.Warning);
                    return false;
                }
            }
            return true;
        }

        private void buttonAdd_Click(object sender, RoutedEventArgs e)
        {
            if (CheckFields(null))
            {
                Server server = new Server();
                server.Alias = textBoxAlias.Text.Trim();
                server.Url = textBoxUrl.Text.Trim();
                _servers.Add(server);
                _modified = true;
                // Selecting the new server raises SelectionChanged, which refills the fields with
                // the trimmed values just stored.
                listViewServers.SelectedItem = server;
            }
        }

        private void buttonEdit_Click(object sender, RoutedEventArgs e)
        {
            Server server = SelectedServer;
            if (server == null)
            {
                MessageBox.Show(this, Properties.Resources.SW_ITEMNOTSELECTED, Title);
            }
            else if (CheckFields(server))
            {
                server.Alias = textBoxAlias.Text.Trim();
                if (server.Url != textBoxUrl.Text.Trim())
                {
                    server.Url = textBoxUrl.Text.Trim();
                }
                _modified = true;
                // Alias and Url were changed in place, so PutBack is needed for the list to raise
                // a change.
                PutBack(server);
            }
        }

        /// <summary>
        /// Catalogs reported by the library service are not the user's to remove.
        /// </summary>
        private void buttonRemove_Click(object sender, RoutedEventArgs e)
        {
            Server server = SelectedServer;
            if (server == null)
            {
                MessageBox.Show(this, Properties.Resources.SW_ITEMNOTSELECTED, Title);
            }
            else if (server.IsLibraryCatalog)
            {
                MessageBox.Show(this, Properties.Resources.SW_ITEMCANNOTBEREMOVED, Title);
            }
            else if (MessageBox.Show(this, string.Format(Properties.Resources.SW_SUREABOUTREMOVING, server.Alias), Properties.Resources.SW_REMOVEITEM,
                                     MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes)
            {
                _servers.Remove(server);
                _modified = true;
            }
        }

        /// <summary>
        /// The default catalog is the one the host searches as its "DataCatalog".
        /// </summary>
        private void buttonSetDefault_Click(object sender, RoutedEventArgs e)
        {
            Server selected = SelectedServer;
            if (selected == null)
            {
                MessageBox.Show(this, Properties.Resources.SW_ITEMNOTSELECTED, Title);
                return;
            }
            foreach (Server server in _servers)
            {
                // Afterwards only the selected server has IsDataCatalog set; every other one,
                // library catalogs included, is cleared.
                server.IsDataCatalog = server == selected;
            }
            _modified = true;
            // Redraws the rows so they show the new default flag.
            listViewServers.Items.Refresh();
            PutBack(selected);
        }

        /// <summary>
        /// A server changed in place raises no CollectionChanged; put back at its index, it does,
        /// and the host rebuilds its menus from the list.
        /// </summary>
        private void PutBack(Server server)
        {
            // The server came from the selection, so IndexOf finds it; assigning it to its own
            // index raises a Replace notification, which can drop the selection, and the next line
            // restores it.
            _servers[_servers.IndexOf(server)] = server;
            listViewServers.SelectedItem = server;
        }

        private void buttonTestUrl_Click(object sender, RoutedEventArgs e)
        {
            // A throwaway server made only for the test; it is never added to the list. A null
            // Capabilities counts as unavailable.
            Server server = new Server();
            server.Url = textBoxUrl.Text.Trim();
            using (new Utilities.WaitCursor())
            {
                textBlockStatus.Text = server.Capabilities != null ? Properties.Resources.ESLW_SERVER_STATUS_AVAILABLE : Properties.Resources.ESLW_SERVER_STATUS_UNAVAILABLE;
            }
        }

        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            CatalogBrowserUserControl.ShowHelp(HelpIDs.ID_ServersWindow);
        }
    }
}
