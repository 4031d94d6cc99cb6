using System;
using System.Collections.Generic;
using System.Net;
using LANVARIO.Ogc.Ows.Client;

namespace LANVARIO.Ogc.Csw.Client
{
    /// <summary>
    /// A CSW 2.0.2 catalog service: its address, its capabilities and the timeouts of the requests
    /// sent to it.
    /// </summary>
    public class OGC_Service
    {
        #region Fields

        private string m_url;
        private CswCapabilities m_capabilities;
        private OperationTimeouts m_timeouts;

        #endregion

        #region Constructors

        /// <summary>
        /// Reads the capabilities from the server; throws when it cannot be reached or answers
        /// with an exception report. Without timeouts the web request's defaults apply.
        /// </summary>
        public OGC_Service(string url, OperationTimeouts timeouts)
            : this(url, null, timeouts) {}

        /// <summary>
        /// Uses capabilities read earlier; when there are none they are read from the server.
        /// </summary>
        public OGC_Service(string url, CswCapabilities capabilities, OperationTimeouts timeouts)
        {
            m_url = url;
            m_timeouts = timeouts;
            m_capabilities = capabilities ?? GetCapabilities();
        }

        #endregion

        #region Properties

        public string Url
        {
            get { return m_url; }
        }

        public CswCapabilities Capabilities
        {
            get { return m_capabilities; }
        }

        internal OperationTimeouts Timeouts
        {
            get { return m_timeouts; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The operation of that name as the capabilities advertise it, or null.
        /// </summary>
        public Operation SupportsOperation(string name)
        {
            if (m_capabilities.OperationsMetadata == null)
                return null;

            foreach (Operation op in m_capabilities.OperationsMetadata.Operations)
            {
                if (op.Name == name)
                    return op;
            }
            return null;
        }

        /// <summary>
        /// The values allowed for a parameter of the operation, the name matched ignoring case
        /// (capabilities spell it "outputSchema"). A parameter the operation does not list is
        /// looked for among those shared by all operations. No operation gives no values.
        /// </summary>
        public IEnumerable<string> OperationParameterValues(Operation op, string parameterName)
        {
            if (op == null)
                return new string[0];

            foreach (NamedWithValues parameter in op.Parameters)
            {
                if (string.Equals(parameter.Name, parameterName, StringComparison.OrdinalIgnoreCase))
                    return parameter.Values;
            }
            foreach (NamedWithValues parameter in m_capabilities.OperationsMetadata.Parameters)
            {
                if (string.Equals(parameter.Name, parameterName, StringComparison.OrdinalIgnoreCase))
                    return parameter.Values;
            }
            return new string[0];
        }

        /// <summary>
        /// The first Post address the capabilities give for the operation; when they give none,
        /// the fallback address or else the service's own.
        /// </summary>
        internal string PostUrl(string operationName, string fallbackUrl)
        {
            Operation op = SupportsOperation(operationName);
            if (op != null && op.Http.Post.Count > 0)
                return op.Http.Post[0].Url;
            return fallbackUrl ?? m_url;
        }

        private CswCapabilities GetCapabilities()
        {
            string url = m_url + (m_url.IndexOf('?') < 0 ? "?" : "&") + "service=CSW&request=GetCapabilities&acceptVersions=2.0.2";
            HttpWebRequest request = CreateRequest(url, m_timeouts == null ? null : m_timeouts.GetCapabilitiesTimeout);
            using (WebResponse response = GetResponse(request))
            {
                return new CswCapabilities(response);
            }
        }

        internal static HttpWebRequest CreateRequest(string url, int? timeout)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
            if (timeout.HasValue)
            {
                request.Timeout = timeout.Value;
                request.ReadWriteTimeout = timeout.Value;
            }
            return request;
        }

        /// <summary>
        /// An error status whose answer is XML is returned like any answer, so that the server's
        /// exception report reaches the caller as an OwsException with its text.
        /// </summary>
        internal static WebResponse GetResponse(HttpWebRequest request)
        {
            try
            {
                return request.GetResponse();
            }
            catch (WebException ex)
            {
                if (ex.Response != null && ex.Response.ContentType != null && ex.Response.ContentType.Contains("xml"))
                    return ex.Response;
                throw;
            }
        }

        #endregion
    }
}
