using System;
using System.Diagnostics;
using LANVARIO.Ogc.Csw.Client;
using SchemaProviderDefinitions;

namespace CatalogServicesUI
{
    /// <summary>
    /// One catalog server of the user's list. Alias, Url and the flags come from the server list
    /// file; the capabilities and everything derived from them are read from the server on first use.
    /// </summary>
    public class Server : ICatalogServer
    {
        #region Private Member Variables
        private string _url;
        private OGC_Service _service;
        private bool _capabilitiesRead;
        #endregion

        public Server()
        {
            Browsable = true;
        }

        #region ICatalogServer Members
        public string Alias { get; set; }

        /// <summary>
        /// Null until the capabilities were asked for; then whether the server answered.
        /// </summary>
        public Nullable<bool> Available { get; set; }

        public bool Browsable { get; set; }

        /// <summary>
        /// Records of this server can be edited when it names an edit page in its capabilities.
        /// </summary>
        public bool CanEdit
        {
            get { return !String.IsNullOrEmpty(EditUrl); }
        }

        public string DefaultGetRecordByIDOutputSchema { get; set; }

        public string DefaultGetRecordsOutputSchema { get; set; }

        public string Description { get; set; }

        public string EditUrl
        {
            get
            {
                CswCapabilities capabilities = Capabilities;
                if (capabilities == null || capabilities.OperationsMetadata == null || capabilities.OperationsMetadata.LanvarioExtendedCapabilities == null)
                    return null;
                return capabilities.OperationsMetadata.LanvarioExtendedCapabilities.EditUrl;
            }
        }

        public string Type { get; set; }

        /// <summary>
        /// Changing the address drops the capabilities read from the old one.
        /// </summary>
        public string Url
        {
            get { return _url; }
            set
            {
                _url = value;
                _service = null;
                _capabilitiesRead = false;
                Available = null;
            }
        }

        public string Version { get; set; }
        #endregion

        /// <summary>
        /// The server's capabilities, read once through OGC_Service with the configured timeouts;
        /// null when the server could not be reached or answered with an error.
        /// </summary>
        public CswCapabilities Capabilities
        {
            get
            {
                if (!_capabilitiesRead)
                {
                    _capabilitiesRead = true;
                    try
                    {
                        _service = new OGC_Service(_url, ConfigurationData.TimeoutConfigurationData);
                        Available = _service.Capabilities != null;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine(String.Format("Error reading the capabilities of '{0}'. Error: {1}", _url, ex.Message));
                        _service = null;
                        Available = false;
                    }
                }
                return _service == null ? null : _service.Capabilities;
            }
        }

        /// <summary>
        /// A TeltaTro Developer catalog accepts new MIMD records through its vendor operation.
        /// </summary>
        public bool IsTeltaTroDeveloper
        {
            get { return Capabilities != null && _service.SupportsOperation("LANVARIO.InsertMIMDMetadata") != null; }
        }

        /// <summary>
        /// The catalog searched when the host asks for the "DataCatalog".
        /// </summary>
        public bool IsDataCatalog { get; set; }

        /// <summary>
        /// Set on servers whose address came from the host's library service rather than from the
        /// user's list; they are not written back to the list.
        /// </summary>
        public bool IsLibraryCatalog { get; set; }

        /// <summary>
        /// The server needs the namespaces of the queried type names declared in GetRecords.
        /// </summary>
        public bool RequiresQueryNamespaces { get; set; }
    }
}
