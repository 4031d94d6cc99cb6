/*
 * A modal dialog lets the user pick a catalog server and one of its GetRecords output schemas, and
 * returns the chosen schema string, or an empty string when cancelled. Display filters and sorts
 * the supplied servers, preselects any Catalog set beforehand and shows the dialog. Each catalog
 * selection runs the selection handler, which builds an OGC service from the server's
 * capabilities, fills the schema list and enables OK only when both lists have a selection.
 * Catalog and CatalogServerUrl hold state that callers can set before Display and that the handler
 * overwrites.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel;
using System.Windows.Shapes;
using System.Threading;

using LANVARIO.Ogc.Csw.Client;
using System.Collections;
using LANVARIO.Ogc.Ows.Client;
using System.Windows.Data;

using CatalogServicesUI.Properties;
using System.Reflection;
using System.Windows.Forms;

namespace CatalogServicesUI
{
    /// <summary>
    /// Interaction logic for SelectSchemaDialog.xaml
    /// </summary>
    public partial class SelectSchemaDialog : Window
    {
        // Properties

        public string CatalogServerUrl
        {
            get { return _catalogServerUrl;}
            set { _catalogServerUrl = value; }
        }

        /// <summary>
        /// Setting this before Display preselects the catalog, and each later selection in the
        /// dialog overwrites it.
        /// </summary>
        public Server Catalog
        {
            get { return _catalog; }
            set { _catalog = value; }
        }

        // Constructors

        public SelectSchemaDialog(Servers catalogServers)
        {
            // The full server list is kept and filtered each time Display runs.
            _catalogServers = catalogServers;
            InitializeComponent();
        }
        // Member Functions
        public string Display()
        {
            // Only TeltaTro Developer catalogs are offered, so a preset Catalog that is not one of
            // them cannot be selected.
            Servers catalogs = new Servers();
            cboCatalog.Items.Clear();
            foreach (Server catalogSvr in _catalogServers)
            {
                // only include TeltaTro Developer Catalogs.
                if (catalogSvr.IsTeltaTroDeveloper)
                    catalogs.Add(catalogSvr);
            }     
           
            cboCatalog.ItemsSource = catalogs;

            if (catalogs == null)
                return "";

            CollectionView catView = (CollectionView)CollectionViewSource.GetDefaultView(cboCatalog.ItemsSource);
            // The sort is applied to the default view, so the combo box shows catalogs ordered by
            // Alias without reordering the collection.
            catView.SortDescriptions.Add(new SortDescription("Alias", ListSortDirection.Ascending));
           
            if (_catalog != null)
            {
                // Assigning SelectedItem raises SelectionChanged, which loads that catalog's
                // schemas before the dialog is shown.
                cboCatalog.SelectedItem = _catalog;
            }

            // OK starts enabled only if the preselection produced a schema.
            buttonSubmit.IsEnabled = cboOutputSchema.SelectedItem != null && cboCatalog.SelectedItem != null;
            bool? dlgResult = ShowDialog();
             
            string result = String.Empty;   

            // ShowDialog returns true only when DialogResult was set to true, which btnOK_Click
            // does, so any other way of closing returns the empty string.
            if (dlgResult.HasValue && dlgResult.Value)
            {
                result = (string)cboOutputSchema.Items[cboOutputSchema.SelectedIndex];
            }

            return result;
        }

        // Event Handlers

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // On a modal window, setting DialogResult already closes it.
            DialogResult = true;
            this.Close(); 
        }

        private void cboCatalog_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            try
            {
                
                // A catalog whose schemas fail to load below stays in _catalog, with OK disabled.
                _catalog = cboCatalog.SelectedItem as Server;
                if (_catalog != null)
                {
                    _catalogServerUrl = _catalog.Url;

                    // No operations can be read without capabilities, so the user is told and the
                    // selection is undone.
                    if(_catalog.Capabilities == null)
                    {
                        System.Windows.MessageBox.Show(Properties.Resources.CBUC_PARALINESERVERNOTAVAILABLE);
                        // The failed catalog's selection, and the schemas of the one before it,
                        // are cleared, and OK stays off; the nested handler only clears _catalog.
                        cboOutputSchema.Items.Clear();
                        buttonSubmit.IsEnabled = false;
                        cboCatalog.SelectedItem = null;
                        return;
                    }


                    // Load and add all OutputSchemas for GetRecords lookups.

                    OGC_Service server = 
                        new OGC_Service(_catalog.Url,_catalog.Capabilities, ConfigurationData.TimeoutConfigurationData);

                

                    // The GetRecords operation found here is passed on to read its OutputSchema
                    // values, and any exception from either call lands in the catch below.
                    Operation operation = server.SupportsOperation("GetRecords");

                    cboOutputSchema.Items.Clear();

                    bool itemsAdded = false;

                    foreach (string schemaType in server.OperationParameterValues(operation, "OutputSchema"))
                    {
                        cboOutputSchema.Items.Add(schemaType);
                        itemsAdded = true;
                    }

                    if (itemsAdded)
                    {
                        // The first schema is selected as a fallback before any preference is
                        // applied.
                        cboOutputSchema.SelectedIndex = 0;
                        if (!String.IsNullOrEmpty(_catalog.DefaultGetRecordsOutputSchema))
                        {
                            cboOutputSchema.SelectedItem = _catalog.DefaultGetRecordsOutputSchema;
                        }
                        else
                        {
                            // With no default set, a schema other than the base CSW 2.0.2 one is
                            // chosen only when it is the only such schema. For example, [csw
                            // 2.0.2, iso] gives a count of 1 at index 1, so iso is selected, while
                            // [csw 2.0.2, iso, fgdc] gives a count of 2 and the first item stays
                            // selected.
                            int nonDefaultSchemasCount = 0;
                            int nonDefaultSchemaItem = -1;
                            int iTemIndex = 0;
                            foreach (object ite in cboOutputSchema.Items)
                            {
                                if (ite.ToString() != "http://www.opengis.net/cat/csw/2.0.2")
                                {
                                    nonDefaultSchemasCount += 1;
                                    nonDefaultSchemaItem = iTemIndex;
                                }
                                iTemIndex += 1;
                            }
                            if (nonDefaultSchemasCount == 1 && nonDefaultSchemaItem != -1)
                                cboOutputSchema.SelectedIndex = nonDefaultSchemaItem;
                        }

                    }

                    // This is recomputed after filling, so a server that lists no output schemas
                    // leaves OK disabled.
                    buttonSubmit.IsEnabled = cboOutputSchema.SelectedItem != null && cboCatalog.SelectedItem != null;
                }
            }

             catch (Exception)
            {
                // Any failure reading capabilities or schemas clears the schemas and disables OK.
                cboOutputSchema.Items.Clear();
                buttonSubmit.IsEnabled = false;
            }
        }
        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            // The system window brush keeps the dialog in line with the Windows color scheme.
            Background = SystemColors.WindowBrush;
        }

        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {

            try
            {
                string appPath = System.IO.Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                string uiCulture = Thread.CurrentThread.CurrentUICulture.Name;              
                // The help file in a subfolder named for the UI culture, such as en-US, is tried
                // first, and the file beside the assembly is used when that one is absent.
                string strUsrHlpFile = appPath + @"\" + uiCulture;
                strUsrHlpFile = System.IO.Path.Combine(strUsrHlpFile, "CatalogBrowser.chm");
                if (!File.Exists(strUsrHlpFile))
                {
                    strUsrHlpFile = System.IO.Path.Combine(appPath, "CatalogBrowser.chm");
                }
                
                
                // Any exception from building the path or launching help is shown in a message box
                // instead of being propagated.
                Help.ShowHelp(null, strUsrHlpFile, HelpNavigator.TopicId, HelpIDs.ID_SelectSchemaWindow);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(String.Format(Properties.Resources.CB_ERRORLAUNCHINGHELP, ex.Message), Properties.Resources.CB_CATALOGBROWSER);
            }
        }

        // Private member variables.
        #region Private Member Variables
        private Servers _catalogServers = null;
        /// <summary>
        /// This is updated together with _catalog whenever a catalog is selected.
        /// </summary>
        private string _catalogServerUrl = null;
        private Server _catalog = null;
        #endregion

    }
}
