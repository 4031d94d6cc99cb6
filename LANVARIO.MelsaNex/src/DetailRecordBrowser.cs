/*
 * Gives the CatalogServices UI a single catalog record through IRecordBrowser. The constructor
 * connects a Discovery to the record's catalog server, and the viewing, fetching, editing and
 * deleting members all work through that Discovery or the Manager built on it. SupportsNextPrev,
 * Next, Previous and CanEditRecord return false, and Save does nothing. Detail fetches go to
 * CatalogBrowserUserControl, which receives the shared _discovery on every call. Delete sends a
 * filter on the record's identifier through _manager and reports the outcome in a message box.
 */
using System;
using System.Text;
using System.Windows;
using System.Xml.XPath;
using System.Windows.Resources;

using LANVARIO.Ogc.Csw.Client;

using SchemaProviderDefinitions;
using CatalogServicesUI;
using LANVARIO.Ogc.Filter;
using LANVARIO.Ogc.Ows.Client;

namespace LANVARIO.MelsaNex
{
    /// <summary>
    /// Class used by the CatalogServices UI for viewing details on a single CSW Record.
    /// </summary>
    class DetailRecordBrowser : IRecordBrowser
    {
        private IRecordViewer _record;
        private SetWindowOwnerDelegate _setWindowOwner;
        private IDistributionInfoLauncher _distributionInfoLauncher;
        private Discovery _discovery = new Discovery();
        public Discovery Discovery
        {
            get { return _discovery; }
        }

        private LANVARIO.Ogc.Csw.Client.Manager _manager;

        public DetailRecordBrowser(IRecordViewer record, SetWindowOwnerDelegate setWindowOwner, IDistributionInfoLauncher distributionInfoLauncher)
        {
            // The manager gets the same Discovery object whose Service is assigned below, so it
            // shares whatever connection the constructor sets up.
            _manager = new Manager(_discovery);
            _record = record;
            _distributionInfoLauncher = distributionInfoLauncher;
            _setWindowOwner = setWindowOwner;

            // A null record skips the connection step entirely.
            if (_record != null)
            {
                if (_record.CatalogServer != null)
                {
                    // Connect up the server...
                    try
                    {
                        // If the catalog server is not a Server, the 'as' cast yields null and
                        // reading Capabilities throws, which ends up in the catch below.
                        _discovery.Service = new LANVARIO.Ogc.Csw.Client.OGC_Service
                                          (
                                           _record.CatalogServer.Url,
                                           (_record.CatalogServer as Server).Capabilities,
                                           ConfigurationData.TimeoutConfigurationData
                                          );
                    }
                    catch (Exception ex)
                    {
                        // Service is cleared before rethrowing. The constructor then fails with an
                        // ApplicationException whose message is the localized connection error,
                        // formatted with the server URL and the inner message, and whose inner
                        // exception is the original one.
                        _discovery.Service = null;
                        throw new ApplicationException
                            (
                                string.Format(CatalogServicesUI.ResourceManager.GetString("ResultsView.ErrorMessage.Message.ErrorConnecting"),
                                _record.CatalogServer.Url,
                                ex.Message),
                                ex);
                    }
                }
                else
                {
                    _discovery.Service = null;
                }
            }
        }

        #region IRecordBrowser Members

        /// <summary>
        /// This passes true where ViewDetailsNoGetRecord passes false, and the two methods are
        /// otherwise the same. The schema name that comes back is discarded.
        /// </summary>
        void IRecordBrowser.ViewDetails()
        {
            string currentSchemaName;
            CatalogBrowserUserControl.ShowDetailRecord(this._discovery, _record, this, _setWindowOwner, null, _distributionInfoLauncher, true, out currentSchemaName);
        }

        public void ViewDetailsNoGetRecord()
        {
            string currentSchemaName;
            CatalogBrowserUserControl.ShowDetailRecord(this._discovery, _record, this, _setWindowOwner, null, _distributionInfoLauncher, false, out currentSchemaName);
        }

        IRecordViewer IRecordBrowser.CurrentAs(string outputSchema)
        {
            // record refers to the same object as _record, so the new DetailOutputSchema stays in
            // place for later Current and GetEditor calls.
            var record = _record;
            record.DetailOutputSchema = outputSchema;
            string currentSchemaName;
            return CatalogBrowserUserControl.GetDetailRecord(this._discovery, record, out currentSchemaName);

        }

        /// <summary>
        /// The detail record is fetched again on every read of this property; nothing is cached.
        /// </summary>
        IRecordViewer IRecordBrowser.Current
        {
            get 
            { 
                var record = _record;
                string currentSchemaName;
                return CatalogBrowserUserControl.GetDetailRecord(this._discovery, record, out currentSchemaName);
            }
        }

        bool IRecordBrowser.SupportsNextPrev()
        {
            return false;
        }

        bool IRecordBrowser.Next()
        {
            // we don't support it, so just return false
            return false;
        }

        bool IRecordBrowser.Previous()
        {
            // we don't support it, so just return false
            return false;
        }

        bool IRecordBrowser.CanEditRecord()
        {
            return false;
        }

        void IRecordBrowser.Save(IRecordViewer record, string newXml)
        {
            // do nothing
        }

        IRecordViewer IRecordBrowser.GetEditor()
        {
            var record = _record;
            string currentSchemaName;
            // The editor is chosen from the fully fetched record, not from the record held in
            // _record. When no editor exists, the message names record.OutputSchema.
            var qualifiedRecord = CatalogBrowserUserControl.GetDetailRecord(this._discovery, record, out currentSchemaName);
            var editor = SchemaViewerFactory.GetEditorForRecord(qualifiedRecord, new SchemaInfo(record.CatalogServer));
            if (editor == null)
            {
                System.Windows.MessageBox.Show(string.Format(CatalogServicesUI.ResourceManager.GetString("ResultsView.MessageBox.Message.NoEditorFound"), record.OutputSchema),
                                               CatalogServicesUI.ResourceManager.GetString("CatalogBrowser"),
                                               System.Windows.MessageBoxButton.OK,
                                               System.Windows.MessageBoxImage.Asterisk);
                return null;
            }
            try
            {
                // If this assignment throws, the message is shown and null is returned, the same
                // result as when no editor is found.
                editor.CatalogServer = record.CatalogServer;
                return editor;
            }
            catch (Exception e)
            {
                System.Windows.MessageBox.Show(e.Message,
                                               CatalogServicesUI.ResourceManager.GetString("CatalogBrowser"),
                                               System.Windows.MessageBoxButton.OK,
                                               System.Windows.MessageBoxImage.Asterisk);
            }
            return null;
        }

        bool IRecordBrowser.Delete()
        {
            var record = _record;
            // A record with no ID returns false without asking the user.
            if (record.ID != null)
            {
                string format = CatalogServicesUI.ResourceManager.GetString("ResultsView.MessageBox.Message.ConfirmDeleteMessage");
                string caption = CatalogServicesUI.ResourceManager.GetString("ResultsView.MessageBox.Message.ConfirmDelete");
                if (System.Windows.MessageBox.Show(format,
                                                   caption,
                                                   System.Windows.MessageBoxButton.YesNo,
                                                   System.Windows.MessageBoxImage.Question) == System.Windows.MessageBoxResult.Yes)
                {
                    string errorMessage = null;
                    int recordsDeleted = 0;
                    try
                    {
                        // The filter is PropertyIsEqualTo on Identifier with the record's ID and
                        // is sent by POST. The count that comes back decides the outcome.
                        var filter = LANVARIO.Ogc.Filter.Utilities.CreatePropertyIsEqualToFilter(record.ID, "Identifier", null);
                        recordsDeleted = _manager.DeleteByFilter(ProtocolMethod.Post, filter);
                        // A call that succeeds but deletes nothing still counts as a failure, with
                        // its own message.
                        if (recordsDeleted == 0)
                        {
                            errorMessage = CatalogServicesUI.ResourceManager.GetString("ResultsView.ErrorMessage.Message.NoRecordsDeleted");
                        }
                    }
                    catch (Exception ex)
                    {
                        errorMessage = ex.Message;
                    }
                    // errorMessage stays null only when the call returned a non-zero count. On
                    // success the count is placed before the localized text and true is returned;
                    // every other path returns false.
                    if (errorMessage == null)
                    {
                        System.Windows.MessageBox.Show(recordsDeleted + CatalogServicesUI.ResourceManager.GetString("ResultsView.MessageBox.Message.DeteleSuccess"), CatalogServicesUI.ResourceManager.GetString("ResultsView.MessageBox.Message.DeleteSucceeded"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return true;
                    }
                    else
                    {
                        MessageBox.Show(errorMessage, CatalogServicesUI.ResourceManager.GetString("ResultsView.ErrorMessage.Message.DeleteFailed"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return false;
                    }
                }
            }

            return false;
        }

        #endregion
    }
}
