/*
 * Derives coordinate-system settings for a WFS layer from the service's GetCapabilities document.
 * It finds the FeatureType whose Name equals the URL's typename parameter and passes that type's
 * SRS to InteropHelper.GetCoordSysFromEPSG. All the work happens in the constructor: on any
 * failure it shows a message box and rethrows, so no partly built instance reaches the caller. The
 * version comes from the URL, or falls back to 1.0.0.
 */
using System;
using System.Xml;
using System.Windows;

using CatalogServicesUI;

namespace LANVARIO.MelsaNex
{
    internal class WfsParams
    {
        private const string DEFAULT_VERSION = "1.0.0";

        private string _typename;
        private string _srs;
        private string _mapbasicCoordSys;
        private string _prjCoordSys;
        private string _version;

        public WfsParams(WebServiceUrl webUrl)
        {
            _typename = webUrl.GetParam("typename");

            // Only the base URL is used with a fixed GetCapabilities query, so other parameters of
            // the layer URL are not sent.
            string url = webUrl.BaseUrl + @"?SERVICE=WFS&REQUEST=GetCapabilities";

            try
            {
                XmlNodeList obList = null;

                System.Net.WebRequest webRequest = System.Net.WebRequest.Create(url);
                XmlDocument xmldoc = new XmlDocument();
                // The response and its stream are closed even when the document fails to load.
                using (System.Net.WebResponse response = webRequest.GetResponse())
                using (System.IO.Stream s = response.GetResponseStream())
                {
                    XmlTextReader xmlReader = new XmlTextReader(url, s);
                    // With no resolver, the reader does not fetch external DTDs or entities named
                    // in the capabilities document.
                    xmlReader.XmlResolver = null;
                    xmldoc.Load(xmlReader);
                }

                obList = xmldoc.GetElementsByTagName("FeatureType");

                foreach (XmlNode obType in obList)
                {
                    // The name match is exact and case-sensitive, and the first match wins. A
                    // FeatureType without a Name or SRS child yields null, and the resulting
                    // exception goes to the catch below.
                    if (obType["Name"].InnerText == _typename)
                    {
                        _srs = obType["SRS"].InnerText;
                        break;
                    }
                }

                _mapbasicCoordSys = InteropHelper.GetCoordSysFromEPSG(_srs);
                // Removes every occurrence of that text and leaves the surrounding spaces, so
                // "Earth Projection 1, 104" becomes " 1, 104".
                _prjCoordSys = _mapbasicCoordSys.Replace("Earth Projection", "");
            }
            catch (Exception ex)
            {
                ShowCapabilitiesError(url);

                // The exception is passed on after the message box, so the caller still learns
                // that construction failed.
                throw ex;
            }

            // A version parameter that is missing or empty falls back to 1.0.0.
            _version = webUrl.GetParamUseDefaultIfNullOrEmpty("version", DEFAULT_VERSION);
        }

        /// <summary>
        /// Kept apart from the constructor so that the capabilities are read on a runtime without WPF.
        /// </summary>
        private static void ShowCapabilitiesError(string url)
        {
            // The failing URL is appended in parentheses after the localized message text.
            string msg = ResourceManager.GetString("LANVARIO.MelsaNex.WfsParams.GetCapabilityError") +
                "(" + url + ")";

            MessageBox.Show(
                msg,
                CatalogServicesUI.ResourceManager.GetString("CatalogBrowser"),
                MessageBoxButton.OK,
                MessageBoxImage.Information);
        }

        public string Typename
        {
            get
            {
                return _typename;
            }
        }

        public string Srs
        {
            get
            {
                return _srs;
            }
        }

        public string MapBasicCoordSys
        {
            get
            {
                return _mapbasicCoordSys;
            }
        }

        public string PrjCoordSys
        {
            get
            {
                return _prjCoordSys;
            }
        }

        public string Version
        {
            get
            {
                return _version;
            }
        }
    }
}
