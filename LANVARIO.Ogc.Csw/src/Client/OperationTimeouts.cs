namespace LANVARIO.Ogc.Csw.Client
{
    /// <summary>
    /// Timeouts in milliseconds for the requests a catalog client sends. A value without a value
    /// leaves the web request's own default in force.
    /// </summary>
    public class OperationTimeouts
    {
        #region Fields

        private int? m_authenticationTimeout;
        private int? m_getCapabilitiesTimeout;
        private int? m_requestTimeout;

        #endregion

        public OperationTimeouts(int? authenticationTimeout, int? getCapabilitiesTimeout, int? requestTimeout)
        {
            m_authenticationTimeout = authenticationTimeout;
            m_getCapabilitiesTimeout = getCapabilitiesTimeout;
            m_requestTimeout = requestTimeout;
        }

        #region Properties

        public int? AuthenticationTimeout
        {
            get { return m_authenticationTimeout; }
        }

        /// <summary>
        /// Applies to the GetCapabilities request.
        /// </summary>
        public int? GetCapabilitiesTimeout
        {
            get { return m_getCapabilitiesTimeout; }
        }

        /// <summary>
        /// Applies to every other request: GetRecords, GetRecordById, Transaction and InsertMIMD.
        /// </summary>
        public int? RequestTimeout
        {
            get { return m_requestTimeout; }
        }

        #endregion
    }
}
