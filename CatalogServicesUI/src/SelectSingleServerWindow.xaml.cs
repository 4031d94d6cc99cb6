/*
 * Lists the servers passed through Servers and lets the caller read SelectedServer after the
 * dialog. OK stays disabled until a Server is selected. Double-click or OK sets DialogResult to
 * true, which closes a window opened with ShowDialog.
 */
using System.Windows;
using System.Windows.Controls;

namespace CatalogServicesUI
{
    /// <summary>
    /// Asks for one catalog server of the list; DialogResult is true when one was chosen.
    /// </summary>
    public partial class SelectSingleServerWindow : Window
    {
        public SelectSingleServerWindow()
        {
            InitializeComponent();
        }

        public Servers Servers
        {
            // Write-only; it only sets the list's source.
            set { listViewServers.ItemsSource = value; }
        }

        public Server SelectedServer
        {
            // A selected item that is not a Server gives null.
            get { return listViewServers.SelectedItem as Server; }
        }

        private void listViewServers_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            buttonOK.IsEnabled = SelectedServer != null;
        }

        private void listViewServers_MouseDoubleClick(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            // A double-click with nothing selected does nothing.
            if (SelectedServer != null)
            {
                DialogResult = true;
            }
        }

        private void buttonOK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
