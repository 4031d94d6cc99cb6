/*
 * Modal dialog offering a create-or-view choice for a named catalog server. OK stores whether
 * rdoCreate is checked into CreateNewRecord and sets DialogResult to true. Cancel sets
 * DialogResult to false and leaves CreateNewRecord unchanged. Callers should therefore read
 * CreateNewRecord only after a true result. The Help button opens a topic in a compiled help file,
 * preferring a copy in a folder for the current UI culture.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Shapes;


namespace CatalogServicesUI
{
    /// <summary>
    /// Interaction logic for ViewCreateOptionDialog.xaml
    /// </summary>
    public partial class ViewCreateOptionDialog : Window
    {
        private bool _createNewRecord;

        public bool CreateNewRecord
        {
            get { return _createNewRecord; }
            set { _createNewRecord = value; }
        }
        
        public ViewCreateOptionDialog(string catalogServerName)
        {
            InitializeComponent();
            
            // Appends the server name in single quotes to the label's existing text, for example
            // giving "...'Server1'".
            label3.Text += "'" + catalogServerName + "'";
        }

       private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // IsChecked is a nullable bool, and Value takes its true or false state.
            _createNewRecord = rdoCreate.IsChecked.Value;
            // ShowDialog returns this DialogResult to the caller.
            this.DialogResult = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.DialogResult = false;
            this.Close();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // Applied on load so the background follows the system window colour.
            this.Background = System.Windows.SystemColors.WindowBrush;
        }

        /// <summary>
        /// Handles the launching of online help for the dialog
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Look for the help file in a culture specific subfolder
                // If not found look for any help file in the main Catalog Browser folder
                string mainDir = System.IO.Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string culture = System.Threading.Thread.CurrentThread.CurrentUICulture.Name;
                String fileName = mainDir + "\\" + culture;
                // For example, UI culture "fr-FR" gives mainDir\fr-FR\CatalogBrowser.chm.
                fileName = System.IO.Path.Combine(fileName, "CatalogBrowser.chm");
                if (!System.IO.File.Exists(fileName))
                {
                    // Falls back to the help file beside the assembly when no culture-specific
                    // copy exists.
                    fileName = System.IO.Path.Combine(mainDir, "CatalogBrowser.chm");
                }
                System.Windows.Forms.Help.ShowHelp(null, fileName, System.Windows.Forms.HelpNavigator.TopicId, HelpIDs.ID_CreateOrViewWindow);
            }
            catch (Exception ex)
            {
                // Any failure in locating or opening help is shown in a message box rather than
                // propagated.
                MessageBox.Show(string.Format(Properties.Resources.CB_ERRORLAUNCHINGHELP, ex.Message), Properties.Resources.CB_CATALOGBROWSER);
            }
        }
    }
}
