/*
 * Holds process-wide settings: a debug flag read lazily from the executing assembly's .config file
 * on the first call and cached afterwards, and a replaceable set of operation timeouts that the
 * schema dialog passes when it builds a service client.
 */
using System;
using LANVARIO.Ogc.Csw.Client;
using System.Xml;
using System.Linq;
using System.Reflection;

namespace CatalogServicesUI{
    public static class ConfigurationData{
        private static Nullable<bool> _debugMode = null;  // Nullable to indicate when loaded
        /// <summary>
        /// Each of the three timeouts defaults to 30000, and the setter replaces the whole object.
        /// </summary>
        private static OperationTimeouts _timeoutConfigurationData = new OperationTimeouts(30000, 30000, 30000);
        public static bool DebugMode() {
            if (!_debugMode.HasValue) {
                string configFile = System.Reflection.Assembly.GetExecutingAssembly().Location + ".config";
                try {
                    // The flag is set before loading, so a missing file or bad XML still caches
                    // false and the file is not read again.
                    _debugMode = false;

                    XmlDocument configXml = new XmlDocument();
                    configXml.Load(configFile);

                    // Every add element keyed Debug is checked, and any value equal to true,
                    // ignoring case, sets the flag, so duplicates can only turn it on.
                    foreach (XmlNode debugNode in configXml.DocumentElement.SelectNodes("appSettings/add/@value[../@key='Debug']")) {
                        if (String.Compare(debugNode.Value, "true", StringComparison.OrdinalIgnoreCase) == 0) {
                            _debugMode = true;
                        }
                    }
                } catch (Exception e) {
                    System.Diagnostics.Trace.WriteLine(String.Format("Error loading DebugMode from file '{0}'. Error: {1}", configFile, e.Message));
                }
            }

            return _debugMode.Value;
        }
        public static OperationTimeouts TimeoutConfigurationData {
            get {
                return _timeoutConfigurationData;
            }
            set {
                _timeoutConfigurationData = value;
            }
        }
    }
}
