/*
 * Connects the TeltaTro host to the catalog browser UI through public static entry points. These
 * load the server list, open the browser in a host dock window, find, create and show metadata
 * records for host tables, and push map and selection bounds into the browser. All state lives in
 * static fields, so every call shares the server list, options, user control, dock window and
 * HwndSource, which are built lazily on first use. SearchCatalogs builds the control, wires the
 * static events in both directions and registers the dock window; Dispose removes that wiring,
 * saves the options and clears the browser fields so a later SearchCatalogs starts fresh.
 * Host-to-browser updates go out through events such as UpdateMapperBBox, and browser requests
 * come back through handlers such as OnRetrieveMapperBBox, which query InteropHelper. Record links
 * are stored as table metadata keys, and bound overlays are drawn by writing host globals and
 * running a named host command.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media;
using System.Xml;
using MimdSchemaProvider;
using LANVARIO.Ogc.Csw;
using LANVARIO.Ogc.Csw.Client;
using LANVARIO.Ogc.Filter;
using LANVARIO.Ogc.Ows;
using CatalogServicesUI;
using SchemaProviderDefinitions;
using System.IO.Compression;
using Utilities;
using TeltaTro;
using TeltaTro.MelsaNex.Interop;
using System.Globalization;
using LANVARIO.Ogc.Ows.Client;
using WPF = System.Windows.Controls;
using ManagementF = System.Management;
using Forms = System.Windows.Forms;
using WinForm = System.Windows.Forms;
using System.Collections.Specialized;
using System.Windows.Threading;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Net;
using System.Windows.Controls;
using LANVARIO.Ogc.Csw.Client.TeltaTroCSW;
using BoundingBox = LANVARIO.Ogc.Ows.BoundingBox;

namespace LANVARIO.MelsaNex
{
    /// <summary>
    /// Every member is static, so the class acts as one process-wide session for the catalog
    /// browser. Fields start null and are filled lazily by LoadServers, LoadCatalogBrowserOptions,
    /// SearchCatalogs and GetOurMapBasicApplication. Dispose resets only the server list, control,
    /// dock window and HwndSource; the options cache and the host interfaces survive it.
    /// </summary>
    public class MetadataManager
    {
        #region Class Constants
        /// <summary>
        /// Win32 child window style used by CreateHwndSource, so the WPF host window becomes a
        /// child of the main window handle passed in rather than a top-level window.
        /// </summary>
        private const int WS_CHILD = 0x40000000;
        private const int WS_VISIBLE = 0x10000000;

        private const int WM_SIZE = 5;
        private const int WM_CLOSE = 18;
        #endregion Class Constants

        #region Event Definitions
        /// <summary>
        /// Static events that carry host changes to the catalog browser control. SearchCatalogs
        /// subscribes the control's handlers and Dispose removes the same set, so handlers stay
        /// attached across calls until Dispose runs. Because the events are static, subscribing a
        /// second time without removing would make each update reach the control twice.
        /// </summary>
        public static event UpdateMapperBBoxEventHandler UpdateMapperBBox;
        public static event UpdateMapperListEventHandler UpdateMapperList;
        public static event MapperWindowClosedEventHandler MapperWindowClosed;
        public static event UpdateFrontWindowEventHandler UpdateFrontWindow;
        public static event UpdateSelectionBBoxEventHandler UpdateSelectionBBox;
        public static event ErrorRaisedEventHandler ErrorRaised;
        #endregion Event Definitions

        #region API Declarations
        /// <summary>
        /// Win32 GetClientRect, which fills a RECT with the client area of a window in client
        /// coordinates and returns false on failure.
        /// </summary>
        [DllImport("user32.dll")]
        private static extern bool GetClientRect(IntPtr hWnd, out RECT lpRect);
        #endregion API Declarations

        #region Class Members
        /// <summary>
        /// Module name set by RegisterApplicationName. GetOurMapBasicApplication compares it,
        /// ignoring case, against the host's loaded applications, and returns null while the name
        /// is still null.
        /// </summary>
        private static string _mbxName = null;
        /// <summary>
        /// Server list shared by every entry point. LoadServers fills it once and then returns the
        /// same instance to later callers whatever path they pass; Dispose sets it to null so the
        /// next load rereads the file.
        /// </summary>
        private static Servers _servers = null;
        /// <summary>
        /// Taken from InteropServices on the first SearchCatalogs and used to register the dock
        /// window there and unregister it in Dispose.
        /// </summary>
        private static TeltaTroApplication _miapp = null;
        /// <summary>
        /// COM view of the host's dispatch pointer, created once in GetOurMapBasicApplication and
        /// then kept for the life of the process.
        /// </summary>
        private static ITeltaTro2 _miCom = null;
        /// <summary>
        /// Cached host application interface. Once found it is returned directly without searching
        /// again, and Dispose does not reset it.
        /// </summary>
        private static IMapBasicApplication _mbAppIfc = null;
        /// <summary>
        /// A non-null dock window means the browser is open; SearchCatalogs then only runs the
        /// optional search and activates it instead of building a new one.
        /// </summary>
        private static DockWindow _dockWindow = null;
        /// <summary>
        /// WPF host window that carries the user control. Its handle is what the dock window is
        /// registered with and what dialogs are owned by; Dispose disposes it and CreateDockWindow
        /// builds a new one when needed.
        /// </summary>
        private static HwndSource _hwndSource = null;
        /// <summary>
        /// The browser control. Most entry points test it for null to decide whether the browser is
        /// open before raising events or searching.
        /// </summary>
        private static CatalogBrowserUserControl _catalogBrowserUserControl = null;
        /// <summary>
        /// Options read once per process by LoadCatalogBrowserOptions and then shared.
        /// CaptureCatalogBrowserOptions changes this same object in place, and it is written back
        /// to _optionsFile by Dispose and ShowOptionsDialog.
        /// </summary>
        private static CatalogBrowserOptions _catalogBrowserOptions = null;
        private static string _optionsFile;
        /// <summary>
        /// Coordinate system name table, reloaded from the config file beside the assembly each
        /// time SearchCatalogs opens a new browser. DrawBoundsOnMap uses it, when set, to convert a
        /// bounds CRS name before passing it to the host.
        /// </summary>
        private static CoordSysTranslator _coordSysTranslator;
        #endregion Class Members

        #region Exception Handling/FPU Workaround
        /// <summary>
        /// Called first by most public entry points, so this WPF object is created before any other
        /// WPF work in the same call. Any exception is swallowed because only the side effect of
        /// the attempt is wanted.
        /// </summary>
        private static void PreventFPUException()
        {
            // Instantiate any WPF class that requires the FPU control word to be set properly;
            //  this will be caught during a thrown FPU exception, mitigating an FPU control word
            //  issue; this occurred because IT dll interacting with MelsaNex uses double; while this
            //  class don't use much of double, it triggers the FPU issue.
            try
            {
                System.Windows.Shapes.Line l = new System.Windows.Shapes.Line();
                l.Width = 1.0;
            }
            catch { }
        }
        #endregion



        /// <summary>
        /// Set the owner of our window (the main application)
        /// </summary>
        /// <param name="window">Handle to the window that needs to have its owner set.</param>
        /// <param name="hwnd">Handle to the main application.</param>
        /// <remarks>
        /// Many windows need an owner set for things to display appropriately i.e. not behind the main application.
        /// This could be a parent or owner.
        /// </remarks>
        public static void SetWindowOwner(Window window, IntPtr hwnd)
        {
            // Set the owner of our window (the main application) so that we're always in front as needed.
            IntPtr appWindowHwnd = IntPtr.Zero;

            // The owner is chosen in order: the browser's HwndSource handle when one exists,
            // otherwise the handle passed in. When both are zero the window is left without an
            // owner. So while the browser is open, dialogs are owned by it rather than by the main
            // window handle the caller supplied.
            if (_hwndSource != null)
            {
                appWindowHwnd = _hwndSource.Handle;
            }

            if (appWindowHwnd == IntPtr.Zero)
            {
                appWindowHwnd = hwnd;
            }

            if (appWindowHwnd != IntPtr.Zero)
            {
                WindowInteropHelper wiHelper = new WindowInteropHelper(window);
                wiHelper.Owner = appWindowHwnd;
            }
        }
        /// <summary>
        /// Only the first non-null name is kept and later calls are ignored, so the host interface
        /// cached for that name stays consistent. A null argument leaves the field null, so a later
        /// call can still register a name.
        /// </summary>
        public static void RegisterApplicationName(string mbxName)
        {
            if (_mbxName == null)
            {
                _mbxName = mbxName;
            }
        }

        #region Helpers
        /// <summary>
        /// Wraps a host window handle that arrives as an int; the value is widened to IntPtr
        /// unchanged.
        /// </summary>
        private static WindowWrapper GetWindowWrapper(int hMainWnd)
        {
            return new WindowWrapper(new IntPtr(hMainWnd));
        }
        /// <summary>
        /// Looks up a resource string by key for host callers. Any exception during the lookup
        /// gives an empty string instead of reaching the host.
        /// </summary>
        public static string GetResItemStr(string itemName)
        {
            PreventFPUException();

            string str = null;
            try
            {
                str = ResourceManager.GetString(itemName);
            }
            catch (Exception)
            {
                str = "";
            }
            return str;

        }

        /// <summary>
        /// Reads an appSettings value from CatalogServicesUI.dll.config next to this assembly and
        /// returns it as 1 or 0, since the host takes integers. The default is 1: a missing file,
        /// an XML error or an absent key all give 1. Only a key that is present with a value other
        /// than "true" gives 0, so value="False" returns 0 and value="TRUE" returns 1.
        /// </summary>
        public static int GetConfigPropertyAsBool(string key)
        {
            PreventFPUException();

            bool result = true;
            // Create XmlDocument
            string location = Assembly.GetExecutingAssembly().Location;
            location = Path.Combine(Path.GetDirectoryName(location), "CatalogServicesUI.dll.config");

            try
            {
                XmlDocument xDoc = new XmlDocument();
                // The key is inserted into the XPath as text, and the query picks the value
                // attribute of the first add element under appSettings whose key attribute equals
                // it.
                xDoc.Load(location);

                // Query the attribute
                XmlNode xNode = xDoc.DocumentElement.SelectSingleNode(string.Format("appSettings/add/@value[../@key='{0}']", key));

                // Get the value for the id attribute
                if (xNode != null)
                {
                    // The comparison ignores case against "true"; any other text, such as "1" or
                    // "yes", counts as false.
                    if (xNode.Value.ToLower() != Boolean.TrueString.ToLower())
                    {
                        result = false;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only traced, so the default result of true stands.
                Trace.WriteLine(string.Format("Error reading config file '{0}' for WeoGeo option. Error: {1}", location, ex.Message));
            }


            return result ? 1 : 0;
        }
        /// <summary>
        /// Answers two named option flags for the host as 1 or 0, matching the key without regard
        /// to case. It goes through CaptureCatalogBrowserOptions, so while the browser is open the
        /// shared options also take on the live page size, timeouts and dock state as a side
        /// effect. An unknown key returns 1, and null options return 0.
        /// </summary>
        public static int GetOptionPropertyAsBool(string key)
        {
            PreventFPUException();

            bool result = true;

            CatalogBrowserOptions options = CaptureCatalogBrowserOptions();

            if (options == null)
                return 0;

            if (key.ToLower() == "showlayercontrolmenuoptions")
            {
                result = options.ShowLayerControlMenuOptions;
            }
            else if (key.ToLower() == "showtablelistmenuoptions")
            {
                result = options.ShowTableListMenuOptions;
            }

            return result ? 1 : 0;
        }

        /// <summary>
        /// Returns 1 as soon as any server in the list reports IsTeltaTroDeveloper, otherwise 0. An
        /// exception from one server's property skips that server, and an exception while loading
        /// gives 0. It loads through LoadServers, so the list it reads becomes the shared cached
        /// list.
        /// </summary>
        public static int HasEditableServers(string xmlFilePath)
        {
            PreventFPUException();

            try
            {
                Servers servers = LoadServers(xmlFilePath);

                if (servers == null)
                    return 0;

                foreach (Server server in servers)
                {
                    try
                    {
                        if (server.IsTeltaTroDeveloper)
                        {
                            return 1;
                        }
                    }
                    catch { }
                }
            }
            catch { }

            return 0;
        }

        /// <summary>
        /// Only the type "DataCatalog" is recognised; it returns the first cached server whose
        /// IsDataCatalog is true. Any other type, including null, returns null. It reads _servers
        /// directly without loading, so it finds nothing before some load has filled the cache.
        /// </summary>
        private static Server FindCatalog(string catalogType)
        {
            if (catalogType == "DataCatalog")
            {
                try
                {
                    Servers servers = _servers;

                    if (servers == null)
                        return null;

                    foreach (Server server in servers)
                    {
                        try
                        {
                            if (server.IsDataCatalog)
                            {
                                return server;
                            }
                        }
                        catch { }
                    }
                }
                catch { }
            }

            return null;
        }
        #endregion

        // ------------------------------ MaintainCatalogServers AS LONG ------------------------------
        // 
        //  This methods displays the Servers Dialog State Management
        // 
        // --------------------------------------------------------------------------------------------
        public static void MaintainCatalogServers(int hMainWnd, string xmlFilePath)
        {
            // Shows the server editor modally over the host window with the cached list, or with
            // an empty list when loading failed. The list is written back to the same path only
            // when the dialog reports modifications, so closing without changes leaves the file
            // untouched.
            Servers servers = LoadServers(xmlFilePath);

            if (servers == null)
            {
                servers = new Servers();
            }
            ServersWindow serverETDlg = new ServersWindow();

            serverETDlg.Servers = servers;
            SetWindowOwner(serverETDlg, (IntPtr)hMainWnd);

            serverETDlg.ShowDialog();

            if (serverETDlg.CheckForModifications())
            {
                PersistServers(xmlFilePath, serverETDlg.Servers);
            }
        }

        // --------------------------------- MapperChanged AS VOID --------------------------------------
        //
        //  This function is called whenever any action occurs that may affect the currently
        //   displayed list windows or the currently active mapper window.  It queries the
        //   environment and updates the catalog browser wherever necessary.
        //
        //  The update notifications are sent by firing various events in the main assembly which
        //   are then handled by the catalog browser in the catalogservices assembly.
        //
        // -------------------------------------------------------------------------------------------
        public static void MapperChanged()
        {
            // Nothing is sent unless the browser control exists and a handler is attached to
            // UpdateMapperBBox. The front map window's bounds go out with the flag true, whereas
            // OnRetrieveMapperBBox answers with false. Exceptions are written only to debug
            // output, so the caller never sees them.
            PreventFPUException();

            try
            {
                if (_catalogBrowserUserControl != null)
                {
                    // Gets called that a Mapper window became the front window; if the catalog windows
                    //  is currently open go ahead and update the UI to reflect any bounds and highlighting changes
                    //  for the newly activated mapper window.
                    if (UpdateMapperBBox != null)
                    {
                        MapperWindowInfo mapperInfo = GetFrontMapperWindowInfo();
                        if (mapperInfo != null)
                        {
                            UpdateBBoxEventArgs ubbArgs = new UpdateBBoxEventArgs(mapperInfo, true);
                            UpdateMapperBBox(null, ubbArgs);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                System.Diagnostics.Debug.WriteLine(x.ToString());
            }
        }

        // -------------------------------- GetFrontMapperWindowInfo & GetCurrent AS STRING --------------------
        //  
        //  This method gets the front mapper window information and is called whenever the mapper
        //   needs to be updated for any reason.
        // 
        // -----------------------------------------------------------------------------------------------------
        public static MapperWindowInfo GetFrontMapperWindowInfo()
        {
            // Builds window info for the host's current map window: its ID, its name from the
            // window-name inquiry and its WGS84 bounds. When the ID is zero or negative,
            // GetMapperBoundingBox gives a null BBox, but the info object is still returned.
            int mapperWindowID = InteropHelper.GetMapWindowId();

            string windowName = InteropHelper.GetWindowInfo(mapperWindowID, (int)WindowInquireCode.WinInfoWindowName);

            MapperWindowInfo mapperWindow = new MapperWindowInfo(mapperWindowID, windowName);

            BoundingBox bbox = GetMapperBoundingBox(mapperWindowID);

            mapperWindow.BBox = bbox;

            return mapperWindow;
        }

        public static BoundingBox GetMapperBoundingBox(int windowId)
        {
            BoundingBox bbox = null;

            // Only positive window IDs are queried; any other ID returns null. The four corners
            // start at 0.0, are filled by the interop call through ref arguments and are then
            // wrapped as a WGS84 box in lower-left, upper-right order. For example (-10, 40, 5,
            // 55) spans longitudes -10 to 5 and latitudes 40 to 55.
            if (windowId > 0)
            {
                double lowerLeftLongitude = 0.0;
                double lowerLeftLatitude = 0.0;
                double upperRightLongitude = 0.0;
                double upperRightLatitude = 0.0;

                //  default CRS of WGS84 and EPSG:4326
                InteropHelper.GetMapperBoundsWGS84(windowId,
                                    ref lowerLeftLongitude,
                                    ref lowerLeftLatitude,
                                    ref upperRightLongitude,
                                    ref upperRightLatitude);

                // the helper for the bbox selected the default CRS
                bbox = new WGS84BoundingBox(lowerLeftLongitude,
                                    lowerLeftLatitude,
                                    upperRightLongitude,
                                    upperRightLatitude);
            }

            return bbox;
        }


        // -------------------------------- GetSelectionBoundingBox AS STRING --------------------
        //  
        //  This method gets the table selection bounding box
        // 
        // -----------------------------------------------------------------------------------------------------
        public static BoundingBox GetSelectionBoundingBox(string tableName)
        {
            BoundingBox bbox = null;

            // A null or empty table name returns null. Otherwise the selection bounds of that
            // table are read in WGS84 through ref arguments, in the same corner order as the
            // mapper bounds.
            if (!string.IsNullOrEmpty(tableName))
            {
                double lowerLeftLongitude = 0.0;
                double lowerLeftLatitude = 0.0;
                double upperRightLongitude = 0.0;
                double upperRightLatitude = 0.0;

                InteropHelper.GetSelectionBoundsWGS84(tableName,
                                ref lowerLeftLongitude,
                                ref lowerLeftLatitude,
                                ref upperRightLongitude,
                                ref upperRightLatitude);

                bbox = new WGS84BoundingBox(lowerLeftLongitude,
                                lowerLeftLatitude,
                                upperRightLongitude,
                                upperRightLatitude);
            }

            return bbox;
        }

        /// <summary>
        /// Builds the event data from the ID and name the caller passes rather than querying the
        /// host, and attaches no bounds. The event is raised only while the browser control exists,
        /// and any exception goes to debug output.
        /// </summary>
        public static void MapperClosed(int id, string name)
        {
            PreventFPUException();

            try
            {
                if (_catalogBrowserUserControl != null)
                {
                    MapperWindowInfo mapperInfo = new MapperWindowInfo(id, name);

                    // Gets called whenever a Mapper (TeltaTro) window is closed; the UI need to know the name and id
                    //  so it can try to restore the preference for which mapper window to use
                    MapperWindowClosedEventArgs mwcArgs = new MapperWindowClosedEventArgs(mapperInfo);

                    MapperWindowClosed(null, mwcArgs);
                }
            }
            catch (Exception x)
            {
                System.Diagnostics.Debug.WriteLine(x.ToString());
            }
        }
        /// <summary>
        /// Selection bounds are reported under the fixed window identity from
        /// FilterPanel.SelectionDummyMapperWindow rather than under any real map window ID. A null
        /// or empty table name still raises the event, with a null BBox.
        /// </summary>
        public static void SelectionChanged(string tableName)
        {
            PreventFPUException();

            try
            {
                if (_catalogBrowserUserControl != null)
                {
                    // Gets called that a Mapper window became the front window; if the catalog windows
                    //  is currently open go ahead and update the UI to reflect any bounds and highlighting changes
                    //  for the newly activated mapper window.
                    if (UpdateSelectionBBox != null)
                    {
                        int id = CatalogServicesUI.FilterPanel.SelectionDummyMapperWindow.ID;
                        string name = CatalogServicesUI.FilterPanel.SelectionDummyMapperWindow.Name;

                        MapperWindowInfo mapperInfo = new MapperWindowInfo(id, name);

                        BoundingBox bbox = null;
                        if (!string.IsNullOrEmpty(tableName))
                        {
                            bbox = GetSelectionBoundingBox(tableName);
                        }

                        mapperInfo.BBox = bbox;

                        UpdateBBoxEventArgs ubbArgs = new UpdateBBoxEventArgs(mapperInfo, true);
                        UpdateSelectionBBox(null, ubbArgs);
                    }
                }
            }
            catch (Exception x)
            {
                System.Diagnostics.Debug.WriteLine(x.ToString());
            }
        }

        // ------------------------------ LoadCatalogBrowserOptions AS LONG ------------------------------

        // 
        //  This methods loads the CatalogBrowserOptions.xml (if it exists) and return the Options Object
        //
        // -----------------------------------------------------------------------------------------------
        private static CatalogBrowserOptions LoadCatalogBrowserOptions()
        {
            // Loads once and then caches. The first call asks the host for its user data folder
            // through an Eval expression, reads CatalogBrowserOptions.xml from there and applies
            // the HTTP connection settings. Later calls return the cached object without touching
            // the file or ServicePointManager. Dispose does not clear this cache, so the file is
            // read at most once per process. The path is kept in _optionsFile for the later
            // writes.
            if (_catalogBrowserOptions == null)
            {
                string optionPath = InteropServices.TeltaTroApplication.Eval(string.Format("GetFolderPath$({0})", (int)FolderPathCode.TeltaTroUserData));

                _optionsFile = Path.Combine(optionPath, "CatalogBrowserOptions.xml");

                _catalogBrowserOptions = CatalogBrowserOptions.LoadFromFile(_optionsFile);

                // Set Configurables
                SetServicePointConfigurables();
            }

            return _catalogBrowserOptions;
        }

        // ------------------------------ SetServicePointConfigurables AS LONG ------------------------------

        // 
        //  This methods sets the Service Point Configurables per HTTP Protocol
        // 
        // --------------------------------------------------------------------------------------------
        private static void SetServicePointConfigurables()
        {
            // These are process-wide .NET settings, so they affect every ServicePointManager-based
            // request in the process, not only catalog traffic. MaxServicePoints 0 means no limit
            // on cached service points, idle ones are dropped after 10000 ms, and each host may
            // have up to 16 concurrent connections. Expect100Continue makes POST requests wait for
            // the server's 100 response before sending the body, and certificate revocation lists
            // are checked during TLS validation.
            ServicePointManager.MaxServicePoints = 0;
            ServicePointManager.MaxServicePointIdleTime = 10000;

            ServicePointManager.UseNagleAlgorithm = true;
            ServicePointManager.Expect100Continue = true;
            ServicePointManager.CheckCertificateRevocationList = true;
            ServicePointManager.DefaultConnectionLimit = 16;
        }

        // ------------------------------ SearchCatalogs AS LONG ------------------------------
        // 
        //  This function is called when the user selects the catalog browser menu option.
        // 
        // -------------------------------------------------------------------------------------
        public static void SearchCatalogs(int hMainWnd, string xmlFilePath, string catalogType)
        {
            // Opens or activates the browser. When it is already open, the optional catalog search
            // runs, the dock window is activated and the method returns. Otherwise it loads
            // servers, options and the coordinate translation table, builds and wires the control
            // if needed, creates and registers the dock window, restores its saved state, pushes
            // the front map bounds, starts the catalog search and hands the owner handle to the
            // control. Any failure shows one message box and leaves the fields set so far as they
            // are.
            PreventFPUException();

            try
            {
                Server catalog;

                // If the window is already open simply make it the active window
                //  and return.
                if (_dockWindow != null)
                {
                    // A null or empty type skips the search but still activates the window.
                    if (!string.IsNullOrEmpty(catalogType))
                    {
                        catalog = FindCatalog(catalogType);

                        if (catalog != null)
                        {
                            // Ask the OF to get MIWORLD
                            if (_catalogBrowserUserControl != null)
                            {
                                _catalogBrowserUserControl.SearchForText(catalog, null);
                            }
                        }
                    }

                    if (_dockWindow != null)
                    {
                        _dockWindow.Activate();
                    }
                    return;
                }

                // Load up the behind-the-scenes stuff first
                Servers servers;
                // The file is read only when no list is cached, so a different xmlFilePath on a
                // later call has no effect while a list is cached.
                if (_servers == null)
                {
                    servers = LoadServers(xmlFilePath);
                    _servers = servers;
                }

                // Looked up after loading, because FindCatalog searches only the cached list.
                catalog = FindCatalog(catalogType);

                if (_miapp == null)
                {
                    _miapp = InteropServices.TeltaTroApplication;
                }

                _catalogBrowserOptions = LoadCatalogBrowserOptions();

                // bugfix #89684 2/26/18 - Don't delete "CatalogServicesUI.dll.config" at the time of install
                string location = Assembly.GetExecutingAssembly().Location;
                location = Path.Combine(Path.GetDirectoryName(location), "CatalogServicesUI.dll.config");
                // The translation table is reloaded on each fresh open from the config file beside
                // this assembly; DrawBoundsOnMap uses it to convert CRS names for the host.
                _coordSysTranslator = CoordSysTranslator.LoadTranslations(location);

                // The control lives until Dispose. This block connects each static event to the
                // control and each of the control's request events back to the handlers here,
                // exactly once per control, so that Dispose can remove the same set of handlers.
                if (_catalogBrowserUserControl == null)
                {
                    _catalogBrowserUserControl = new CatalogBrowserUserControl();

                    // Event Wireup
                    UpdateMapperBBox += new UpdateMapperBBoxEventHandler(_catalogBrowserUserControl.OnUpdateMapperBBox);
                    UpdateSelectionBBox += new UpdateSelectionBBoxEventHandler(_catalogBrowserUserControl.OnUpdateSelectionBBox);
                    UpdateMapperList += new UpdateMapperListEventHandler(_catalogBrowserUserControl.OnUpdateMapperList);
                    MapperWindowClosed += new MapperWindowClosedEventHandler(_catalogBrowserUserControl.OnMapperWindowClosed);
                    UpdateFrontWindow += new UpdateFrontWindowEventHandler(_catalogBrowserUserControl.OnUpdateFrontWindow);
                    ErrorRaised += new ErrorRaisedEventHandler(_catalogBrowserUserControl.OnErrorRaised);

                    _catalogBrowserUserControl.RetrieveMapperList +=
                        new RetrieveMapperListEventHandler(OnRetrieveMapperList);

                    _catalogBrowserUserControl.RetrieveMapperBBox +=
                        new RetrieveMapperBBoxEventHandler(OnRetrieveMapperBBox);

                    _catalogBrowserUserControl.RetrieveSelectionBBox +=
                        new RetrieveSelectionBBoxEventHandler(OnRetrieveSelectionBBox);

                    _catalogBrowserUserControl.SetMapperWindowAsFront +=
                        new SetMapperWindowAsFrontEventHandler(OnSetMapperWindowAsFront);

                    _catalogBrowserUserControl.SizeChanged +=
                        new System.Windows.SizeChangedEventHandler(catalogBrowserUserControl_SizeChanged);

                    // The control receives the shared server list instance and the callbacks it
                    // uses to launch distribution links, classify them into menu actions, draw
                    // bounds on the map and open the options dialog.
                    _catalogBrowserUserControl.Servers = _servers;
                    _catalogBrowserUserControl.LaunchUrlDelegate = new LaunchUrlDelegate(LaunchUrlDelegateMethod);
                    _catalogBrowserUserControl.DistributionOptionActionsDelegate = new DistributionOptionActionsDelegate(DistributionOptionActionsDelegateMethod);
                    _catalogBrowserUserControl.DrawBoundsOnMap = new DrawBoundsOnMapDelegate(DrawBoundsOnMap);
                    _catalogBrowserUserControl.ShowOptionsDialogDelegate = new ShowOptionsDialogDelegate(ShowOptionsDialog);

                    // Now do our options
                    if (_catalogBrowserOptions != null)
                    {
                        // Option values are applied before the dock window exists: the page size,
                        // the process-wide timeout data used by every later catalog request, and
                        // the saved detail window rectangle.
                        _catalogBrowserUserControl.PageSize = _catalogBrowserOptions.PageSize;

                        ConfigurationData.TimeoutConfigurationData = _catalogBrowserOptions.TimeoutConfigurationData;

                        RecordDetailWindow.SetWindowPosition(_catalogBrowserOptions.RecordDetailWindowPosition);

                    }
                }

                // Create dock window
                _dockWindow = CreateDockWindow(_miapp, new IntPtr(hMainWnd), _catalogBrowserUserControl);
                // The saved placement is applied only when the options hold a dock state.
                // CreateDockWindow returns null when registration fails; the call below then
                // throws and the outer handler shows the error.
                if (_catalogBrowserOptions != null && _catalogBrowserOptions.DockWindowState != null)
                {
                    ApplyDockWindowState(_dockWindow, _catalogBrowserOptions.DockWindowState);
                }

                // Force the catalog to display the current list of maps.  If a map window is open, but
                // there are no events generated as a result of the dock window opening, the list will
                // be empty potentially.
                MapperChanged();

                // The initial search runs only when catalogType named a catalog that FindCatalog
                // could find in the cached list.
                if (catalog != null)
                {
                    // Ask the OF to get MIWORLD
                    _catalogBrowserUserControl.SearchForText(catalog, null);
                }

                // The control is given the HwndSource handle as its owner, so windows it opens,
                // such as the options dialog, are owned by the browser window rather than by the
                // main window.
                _catalogBrowserUserControl.OwnerHWnd = _hwndSource.Handle;
            }
            catch (Exception x)
            {
                // The resource text is formatted with the exception message and shown in a message
                // box; nothing is rethrown to the host.
                string sMsg = "LANVARIO.MelsaNex.MetadataManager.ErrorMessage.ErrorCreatingMainWindow";
                System.Windows.MessageBox.Show(ResourceManager.GetString(sMsg, x.Message), ResourceManager.GetString("CatalogBrowser"));
            }
        }

        /// <summary>
        ///  Event handler for the SizeChanged event on the search window; if we detect 
        ///   that the dock window has been resized, adjust the display mode for the search
        ///   window to Single mode.
        /// </summary>
        /// <param name="sender">Event source</param>
        /// <param name="e">Event Args</param>
        private static void catalogBrowserUserControl_SizeChanged(object sender, System.Windows.SizeChangedEventArgs e)
        {
            // If our size is non-0 and less than two times our single panel width,
            //  if we aren't in that mode, change to single panel mode
            DisplayMode desiredMode = DisplayMode.TwoPanel;

            // If we're not wide enough to go on, close up shop?
            if (e.NewSize.Width < _catalogBrowserUserControl.SearchPanelWidth * 2.0)
            {
                // Should go to Single display mode
                desiredMode = DisplayMode.SinglePanel;
            }
            else
            {
                desiredMode = DisplayMode.TwoPanel;
            }

            // Chooses single panel when the new width is below twice SearchPanelWidth. With
            // SearchPanelWidth 300, a width of 599 gives SinglePanel and 600 gives TwoPanel. The
            // mode is assigned on every resize, even when it does not change.
            _catalogBrowserUserControl.DisplayMode = desiredMode;
        }


        /// <summary>
        /// Gets the current options and have the UI controls save state between sessions
        /// </summary>
        /// <returns>The catalog browser options.</returns>
        public static CatalogBrowserOptions CaptureCatalogBrowserOptions()
        {
            // Changes and returns the cached options object itself rather than a copy, so every
            // caller shares the captured values. Live values are taken from the control only while
            // it exists, and a timeout is copied only when it has a value, so an unset timeout
            // keeps the value loaded earlier.
            CatalogBrowserOptions options = LoadCatalogBrowserOptions();

            if (_catalogBrowserUserControl != null)
            {
                options.PageSize = _catalogBrowserUserControl.PageSize;
                options.SearchPanelWidth = _catalogBrowserUserControl.SearchPanelWidth;

                if (ConfigurationData.TimeoutConfigurationData.AuthenticationTimeout.HasValue)
                    options.AuthenticationTimeout = ConfigurationData.TimeoutConfigurationData.AuthenticationTimeout.Value;
                if (ConfigurationData.TimeoutConfigurationData.RequestTimeout.HasValue)
                    options.GetRecordsTimeout = ConfigurationData.TimeoutConfigurationData.RequestTimeout.Value;
                if (ConfigurationData.TimeoutConfigurationData.GetCapabilitiesTimeout.HasValue)
                    options.GetCapabilitiesTimeout = ConfigurationData.TimeoutConfigurationData.GetCapabilitiesTimeout.Value;
            }

            // The dock placement is captured only while a dock window exists; otherwise the state
            // loaded from the file is kept.
            if (_dockWindow != null)
            {
                options.DockWindowState = GetDockWindowState(_dockWindow);
            }

            System.Drawing.Rectangle r = RecordDetailWindow.GetWindowPosition();
            // A zero-sized rectangle means no detail window position is known, so the stored
            // position is kept instead of being overwritten with an empty one.
            if (r.Width > 0 && r.Height > 0)
            {
                options.RecordDetailWindowPosition = r;
            }

            return options;
        }

        // -------------------------------- Dispose AS VOID ----------------------
        //  
        //  This method is called when the DLL is is unloaded, and simply closes
        //   the dock window and clears up the table information.
        // 
        // -----------------------------------------------------------------------
        public static void Dispose()
        {
            // The order matters: handlers are removed first; then options are captured while the
            // control and dock window still exist, so their sizes are saved; then the dock window
            // is closed and unregistered; only then are the options written and the fields
            // cleared. Removal with new delegate instances works because delegates compare equal
            // by target and method.
            PreventFPUException();

            // Unwire any event handlers on the old users control
            if (_catalogBrowserUserControl != null)
            {
                // Event Wireup
                UpdateMapperBBox -= new UpdateMapperBBoxEventHandler(_catalogBrowserUserControl.OnUpdateMapperBBox);
                UpdateSelectionBBox -= new UpdateSelectionBBoxEventHandler(_catalogBrowserUserControl.OnUpdateSelectionBBox);
                UpdateMapperList -= new UpdateMapperListEventHandler(_catalogBrowserUserControl.OnUpdateMapperList);
                MapperWindowClosed -= new MapperWindowClosedEventHandler(_catalogBrowserUserControl.OnMapperWindowClosed);
                UpdateFrontWindow -= new UpdateFrontWindowEventHandler(_catalogBrowserUserControl.OnUpdateFrontWindow);
                ErrorRaised -= new ErrorRaisedEventHandler(_catalogBrowserUserControl.OnErrorRaised);

                _catalogBrowserUserControl.RetrieveMapperList -=
                    new RetrieveMapperListEventHandler(OnRetrieveMapperList);

                _catalogBrowserUserControl.RetrieveMapperBBox -=
                    new RetrieveMapperBBoxEventHandler(OnRetrieveMapperBBox);

                _catalogBrowserUserControl.RetrieveSelectionBBox -=
                    new RetrieveSelectionBBoxEventHandler(OnRetrieveSelectionBBox);

                _catalogBrowserUserControl.SetMapperWindowAsFront -=
                    new SetMapperWindowAsFrontEventHandler(OnSetMapperWindowAsFront);

                _catalogBrowserUserControl.SizeChanged -=
                    new System.Windows.SizeChangedEventHandler(catalogBrowserUserControl_SizeChanged);
            }

            CatalogBrowserOptions options = CaptureCatalogBrowserOptions();

            if (_dockWindow != null)
            {
                // The window is closed before it is unregistered. _miapp is always set when a dock
                // window exists, because SearchCatalogs assigns it before creating the dock.
                _dockWindow.Close();
                _miapp.UnregisterDockWindow(_dockWindow);
            }

            // Written to the path recorded when the options were first loaded.
            // CaptureCatalogBrowserOptions above has just filled that path if it was still unset.
            options.WriteToFile(_optionsFile);

            if (_servers != null)
            {
                _servers = null;
            }

            // A later SearchCatalogs builds a new control and dock window and wires them again.
            _dockWindow = null;
            _catalogBrowserUserControl = null;
            // Disposing the HwndSource destroys its native window. CreateDockWindow checks
            // IsDisposed as well as null, so the next open builds a fresh one.
            if (_hwndSource != null)
                _hwndSource.Dispose();
            _hwndSource = null;
        }

        // -------------------------------- CreateDockWindow AS DOCK WINDOW ------
        //  
        //  This method is called when the View Catalog has been successfully
        //   located.  Its task is to create an HWnd that MelsaNex can compute for
        //   creation of its own DockWindow object.
        //
        // -----------------------------------------------------------------------
        private static DockWindow CreateDockWindow(TeltaTroApplication miapp, IntPtr hMainWnd, Visual rootVisual)
        {

            // An existing, still-alive HwndSource is reused. Only when it is missing or disposed
            // is a new one created, with the control as its root visual and manual sizing, which
            // leaves the window size to its parent rather than to the content.
            if (_hwndSource == null || _hwndSource.IsDisposed)
            {
                _hwndSource = CreateHwndSource(hMainWnd);
                _hwndSource.RootVisual = rootVisual;
                _hwndSource.SizeToContent = System.Windows.SizeToContent.Manual;
            }


            DockWindow dock = null;
            try
            {
                // Registration hands the HwndSource handle to the host and receives the dock
                // window. On failure a message is shown and null is returned, while the HwndSource
                // stays in place for the next attempt.
                dock = miapp.RegisterDockWindow(_hwndSource.Handle);
                dock.Title = ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.DockWindow.Title");
            }
            catch (Exception x)
            {
                System.Windows.MessageBox.Show(x.Message, ResourceManager.GetString("CatalogBrowser"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }

            return dock;
        }
        // -------------------------------- CreateHwndSource AS HWNDSOURCE ------
        //  
        //  This method is called to create an Hwnd Source
        //
        // -----------------------------------------------------------------------
        private static HwndSource CreateHwndSource(IntPtr hParent)
        {
            // Creates the child window under the given parent with the resource title as its name,
            // an initial position of 100,200 and a size of 450 wide by 1000 tall. The style is
            // WS_CHILD without WS_VISIBLE, so the window starts hidden, and per-pixel opacity asks
            // WPF for a layered window.
            return new System.Windows.Interop.HwndSource(
                new HwndSourceParameters(ResourceManager.GetString("CatalogBrowser"))
                {
                    PositionX = 100,
                    PositionY = 200,
                    Height = 1000,
                    Width = 450,
                    ParentWindow = hParent,
                    WindowStyle = WS_CHILD,
                    UsesPerPixelOpacity = true
                }
                );
        }

        // -------------------------------- GetDockWindowState AS DOCK WINDOW ------
        // -----------------------------------------------------------------------
        public static DockWindowState GetDockWindowState(DockWindow dockWindow)
        {
            // Copies the dock window's placement into a new state object: the floating flag, the
            // float rectangle filled through ref arguments, and the docked position, pin flag and
            // sizes. Visible is the inverse of Closed. Both the floating and the docked values are
            // captured whatever the current mode is, so ApplyDockWindowState can use whichever
            // applies.
            DockWindowState state = new DockWindowState();

            state.Floating = dockWindow.Floating;

            dockWindow.FloatSize(ref state.FloatState.Rect.Left,
                                    ref state.FloatState.Rect.Top,
                                    ref state.FloatState.Rect.Right,
                                    ref state.FloatState.Rect.Bottom);

            state.DockState.Position = dockWindow.DockPosition;
            state.DockState.Pinned = dockWindow.Pinned;
            state.DockState.CX = dockWindow.DockSizeCX;
            state.DockState.CY = dockWindow.DockSizeCY;
            state.Visible = !dockWindow.Closed;

            string msg = string.Format("Saving: CX = {0}, CY = {1}, Left = {2}, Top = {3}, Right = {4}, Bottom = {5}", dockWindow.DockSizeCX, dockWindow.DockSizeCY, state.FloatState.Rect.Left, state.FloatState.Rect.Top, state.FloatState.Rect.Right, state.FloatState.Rect.Bottom);
            Debug.WriteLine(msg);
            return state;
        }
        // -------------------------------- ApplyDockWindowState -----------------
        // -----------------------------------------------------------------------
        public static void ApplyDockWindowState(DockWindow dockWindow, DockWindowState dockWindowState)
        {

            // Restores either the floating rectangle or the docked position and size, chosen by
            // the saved Floating flag. Pinning is applied only in the docked case and only when
            // Pinned was saved as true.
            if (dockWindowState.Floating)
            {
                string msg = string.Format("Applying: Left = {0}, Top = {1}, Right = {2}, Bottom = {3}", dockWindowState.FloatState.Rect.Left, dockWindowState.FloatState.Rect.Top, dockWindowState.FloatState.Rect.Right, dockWindowState.FloatState.Rect.Bottom);
                Debug.WriteLine(msg);
                dockWindow.Float(dockWindowState.FloatState.Rect.Left,
                                        dockWindowState.FloatState.Rect.Top,
                                        dockWindowState.FloatState.Rect.Right,
                                        dockWindowState.FloatState.Rect.Bottom);
            }
            else
            {
                string msg = string.Format("Applying: CX = {0}, CY = {1}", dockWindowState.DockState.CX, dockWindowState.DockState.CY);
                Debug.WriteLine(msg);
                dockWindow.Dock(dockWindowState.DockState.Position, dockWindowState.DockState.CX, dockWindowState.DockState.CY);
                if (dockWindowState.DockState.Pinned)
                {
                    dockWindow.Pin();
                }
            }
        }

        // -------------------------------- LoadServers -----------------
        // -------------------------------------------------------------
        private static Servers LoadServers(string xmlFilePath)
        {
            // Loads once per session: after the first successful load, later calls return the
            // cached list and ignore xmlFilePath. The URL accessor is set before Load, and the
            // change handler is attached only after a successful Load. On any failure the cache is
            // reset to null and null is returned, so the next call tries again.
            if (_servers == null)
            {
                _servers = new Servers();

                try
                {
                    // MelsaNex's implementation
                    _servers.CSWURLAccessor = new MelsaNexLibSrvcCSWURLAccessor();

                    _servers.Load(xmlFilePath);
                    _servers.CollectionChanged += servers_CollectionChanged;
                }
                catch (Exception x)
                {
                    System.Diagnostics.Debug.WriteLine(x.ToString());
                    _servers = null;
                }
            }

            return _servers;
        }
        // -------------------------------- servers_CollectionChanged -----------------
        // 
        // [64387] Right-Mouse Catalog Menu added it to the menu but it
        //          was not permanent
        // ----------------------------------------------------------------------------
        private static void servers_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Any change to the cached server list asks the host application to run its
            // "recreatemenus" command, so host menus can be rebuilt. Failures, and a missing host
            // interface, produce only debug output or nothing.
            try
            {
                IMapBasicApplication mbAppIfc = GetOurMapBasicApplication();

                if (mbAppIfc != null)
                {
                    mbAppIfc.Do("recreatemenus");
                }
            }
            catch (Exception x)
            {
                System.Diagnostics.Debug.WriteLine(x.ToString());
            }
        }

        // -------------------------------- PersistServers -----------------
        // -----------------------------------------------------------------
        private static void PersistServers(string xmlFilePath, Servers servers)
        {
            // A null list is ignored; otherwise the list is written to the given path.
            if (servers != null)
            {
                servers.Write(xmlFilePath);
            }
        }



        // ------------------------------ SearchCatalogForFilePath AS LONG ------------------------------
        // 
        //  This function searches the catalog looking for any metadata corresponding in any way to a file at
        //   the passed filePath, and returns an OF active viewer corresponding to the metadata in a viewable
        //   state.  That means the OF editor controls are exposed and the get/set urls are displayed
        // 
        // -----------------------------------------------------------------------------------------------
        private static IRecordViewer SearchCatalogForFilePath(Server catalogServer, string tabFilePath)
        {
            // Sends one GetRecords request to the given catalog for full records whose AnyText
            // matches a pattern ending in the file name, not the whole path. For roads.tab the
            // literal is "*roads.tab", so a record naming a file of that name in another folder
            // also matches. Returns a viewer for the first record, or null when the request fails,
            // nothing comes back, or no viewer accepts the record.
            ConfigurationData.TimeoutConfigurationData = LoadCatalogBrowserOptions().TimeoutConfigurationData;

            Discovery discovery = new Discovery(new OGC_Service(catalogServer.Url, catalogServer.Capabilities, ConfigurationData.TimeoutConfigurationData));

            GetRecordsRequest request = discovery.CreateGetRecordsRequest();
            request.ElementSetName = ElementSetType.Full;
            request.ConstraintLanguageValue = ConstraintLanguage.FilterEncoding;

            string fileName = Path.GetFileName(tabFilePath);
            string pathSep = string.Format("{0}", Path.DirectorySeparatorChar);

            request.FilterConstraint = new PropertyIsLike(
                                                            "*",
                                                            "_",
                                                            pathSep,
                                                            new PropertyName(
                                                                    null, "AnyText", null
                                                                ),
                                                            new Literal(string.Format("*{0}", fileName))
                                                         );

            discovery.DebugMode = true;
            GetRecordsResponse response = null;
            // The wait cursor covers only the network request. A failure shows the exception in a
            // message box titled with the server alias and returns null without retrying.
            using (Utilities.WaitCursor retrievingMetadata = new Utilities.WaitCursor())
            {
                try
                {
                    response = discovery.GetRecords(request);
                }
                catch (Exception x)
                {
                    System.Windows.MessageBox.Show(x.Message, catalogServer.Alias, System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
                    return null;
                }
            }

            Debug.Assert(response != null);
            Debug.Assert(response.SearchResults != null);

            // Zero returned records means no match. When more than one record matched, the user is
            // warned with the count and the path, but the first returned record is still used.
            if (response.SearchResults.NumberOfRecordsReturned == 0)
            {
                return null;
            }
            if (response.SearchResults.NumberOfRecordsMatched > 1)
            {
                string sMsg = "LANVARIO.MelsaNex.MetadataManager.MessageBox.Caption.WarningSearchCatalogForFilePath";
                System.Windows.MessageBox.Show(ResourceManager.GetString(sMsg, response.SearchResults.NumberOfRecordsMatched, tabFilePath), CatalogServicesUI.ResourceManager.GetString("CatalogBrowser"),
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }


            // The first record found is the one shown and linked.
            IRecordViewer viewer = SchemaViewerFactory.GetViewerForRecord(ElementSetType.Full.ToString(), response.SearchResults.Records[0].RawValue, new SchemaInfo(catalogServer));

            // No viewer for the record's schema shows a message and returns null, which the caller
            // treats like "no record found".
            if (viewer == null)
            {
                string sMsg = "LANVARIO.MelsaNex.MetadataManager.MessageBox.Caption.NoEditorFound";
                System.Windows.MessageBox.Show(ResourceManager.GetString(sMsg, ""), CatalogServicesUI.ResourceManager.GetString("CatalogBrowser"),
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
                return null;
            }

            viewer.CatalogServer = catalogServer;

            return viewer;
        }


        // ------------------------------ LocateMetadataForTable AS LONG ------------------------------
        // 
        //  This function is called when the user selects the local table Edit Metadata menu option.
        //
        // --------------------------------------------------------------------------------------------
        public static int LocateMetadataForTable(int hMainWnd, int tableNum, string serverFilePath)
        {
            // Returns -1 when no servers can be loaded and 0 in every other case, including
            // cancel, success and errors. The user picks a server and the catalog is searched by
            // the table's file path; while nothing is found and the user answers Yes, the pick
            // repeats. A found record is linked to the table through table metadata. When the user
            // gives up, an editable server that offers the insert operation may be offered record
            // creation.
            PreventFPUException();

            Servers servers = null;
            try
            {
                servers = LoadServers(serverFilePath);
            }
            catch (Exception x)
            {
                System.Diagnostics.Debug.WriteLine(x.ToString());
            }

            if (servers == null || servers.Count == 0)
            {
                return -1;
            }

            try
            {
                string tableName = InteropHelper.GetTableInfoName(tableNum);
                // The table number is turned into a name and then into the table's file path,
                // which is what SearchCatalogForFilePath matches against.
                string path = InteropHelper.GetTableInfo(tableName, (int)TableInquireCode.TableInfoFile);

                Server catalog = null;

                bool keepLooking = true;
                while (keepLooking)
                {
                    SelectSingleServerWindow selectServerWindow = new SelectSingleServerWindow();
                    selectServerWindow.Servers = servers;
                    SetWindowOwner(selectServerWindow, (IntPtr)hMainWnd);
                    selectServerWindow.ShowDialog();
                    // Any result other than OK, including closing the dialog, ends the method with
                    // 0 and nothing linked.
                    if (selectServerWindow.DialogResult != true)
                    {
                        return 0;
                    }

                    catalog = selectServerWindow.SelectedServer;

                    var recordViewer = SearchCatalogForFilePath(catalog, path);

                    if (recordViewer == null)
                    {
                        string message = string.Format(ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.Message.NoRecordFound"), tableName);

                        var mbResult = System.Windows.MessageBox.Show(message + ". " + ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.Message.SearchAgain"),
                                        ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.Caption.SearchMetadata"),
                                        MessageBoxButton.YesNo,
                                        MessageBoxImage.Question);

                        // Answering No leaves catalog set to the last server picked, which decides
                        // below whether record creation is offered.
                        keepLooking = mbResult == MessageBoxResult.Yes;
                    }
                    else
                    {
                        keepLooking = false;

                        // The link is written only when the viewer carries a server;
                        // SearchCatalogForFilePath sets one on every viewer it returns.
                        if (recordViewer.CatalogServer != null)
                            SetTableMetadata(tableName, recordViewer.CatalogServer.Url, recordViewer.ID, recordViewer.OutputSchema);
                        return 0;
                    }


                }


                // Nothing was found: the user may create a new record for the table.
                if (catalog != null && catalog.CanEdit)
                {
                   // Check if it supports TeltaTro.InsertMIMD before asking if they wish to add metadata?
                    ConfigurationData.TimeoutConfigurationData = LoadCatalogBrowserOptions().TimeoutConfigurationData;

                    // This discovery object is built without the server's stored capabilities,
                    // unlike the others in this class, and is used only to ask whether the server
                    // offers the insert operation.
                    Discovery discovery = new Discovery(new OGC_Service(catalog.Url, ConfigurationData.TimeoutConfigurationData));
                    Operation insertMIMDOperation = discovery.Service.SupportsOperation("LANVARIO.InsertMIMDMetadata");
                    if (insertMIMDOperation != null)
                    {
                        var result = System.Windows.MessageBox.Show(ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.Message.CreateMetadata"),
                                                ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.Caption.CreateMetadata"),
                                                MessageBoxButton.YesNo,
                                                MessageBoxImage.Question);
                        if (result == MessageBoxResult.Yes)
                        {
                            // CreateMetadata shows its own schema and server dialog, so the user
                            // can still switch to another catalog there.
                            CreateMetadata(hMainWnd, path, serverFilePath, catalog);
                        }
                    }
                }
            }
            catch (System.Exception x)
            {
                // Any exception from the host inquiries, dialogs or requests is shown in a message
                // box and the method still returns 0.
                System.Windows.MessageBox.Show(x.Message, ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.Caption.SearchMetadata"));
            }

            return 0;
        }

        // -------------------------------- CreateViewMetadata AS STRING --------------------
        //  
        //  This can be called from either the API or a TeltaTro menu option.  It is called
        //   to locate the local table's Metadata association and retrieve the metadata if
        //   one exists for the specified server.
        //
        // ---------------------------------------------------------------------------------
        public static string CreateViewMetadata(int hMainWnd, string uuid, string tabFilePath, string serverFilePath, string catalogServerUrl, string outputSchema)
        {
            // Resolves an existing table-to-record link and lets the user either view the record
            // or create a new one; every path returns an empty string. Missing uuid or URL, an
            // unknown server URL, an exception, or a lookup that returns no records all fall
            // through to CreateMetadata at the end.
            PreventFPUException();

            Server catalog = null;

            Servers servers = LoadServers(serverFilePath);

            if (servers == null)
                return "";

            // Null means nothing has failed yet and false means the link could not be resolved;
            // the final check treats both as a reason to create a new record.
            bool? bSuccess = null;

            if (!string.IsNullOrEmpty(uuid) && !string.IsNullOrEmpty(catalogServerUrl))
            {
                // The stored link URL is matched against the cached servers; an unknown URL marks
                // the lookup as failed, and catalog stays null.
                catalog = servers.FetchByURL(catalogServerUrl);

                if (catalog == null)
                {
                    bSuccess = false;
                }

                if (bSuccess == null)
                {
                    try
                    {
                        // Timeouts are reloaded from the options before the request, so this
                        // discovery object uses the values currently in effect.
                        ConfigurationData.TimeoutConfigurationData = LoadCatalogBrowserOptions().TimeoutConfigurationData;
                        Discovery discovery = new Discovery(new OGC_Service(catalog.Url, catalog.Capabilities, ConfigurationData.TimeoutConfigurationData));

                        GetRecordByIdResponse recordByIdResponse = null;
                        using (Utilities.WaitCursor retrievingMetadata = new Utilities.WaitCursor())
                        {
                            recordByIdResponse = discovery.GetRecordById(ElementSetType.Full, outputSchema, new string[] { uuid });
                        }

                        // The choice dialog is offered only when at least one record came back; an
                        // empty answer leaves the state null and drops to CreateMetadata below.
                        if (recordByIdResponse != null && recordByIdResponse.Records != null && recordByIdResponse.Records.Count > 0)
                        {
                            ViewCreateOptionDialog viewCreateOptionDialog = new ViewCreateOptionDialog(catalog.Alias);
                            SetWindowOwner(viewCreateOptionDialog, (IntPtr)hMainWnd);
                            bool? viewDialogChoice = viewCreateOptionDialog.ShowDialog();

                            // Only an OK result acts, and the dialog's CreateNewRecord flag
                            // chooses between creating a new record and showing the one found.
                            // Cancelling returns at once without creating anything.
                            if (viewDialogChoice.HasValue && viewDialogChoice.Value == true)
                            {
                                if (viewCreateOptionDialog.CreateNewRecord)
                                {
                                    CreateMetadata(hMainWnd, tabFilePath, serverFilePath, catalog);
                                    return "";

                                }
                                else
                                {
                                    return ViewEditRecord(hMainWnd, catalog, recordByIdResponse);

                                }
                            }
                            else
                            {
                                return String.Empty;
                            }
                        }
                    }
                    catch (Exception x)
                    {
                        bSuccess = false;
                        System.Diagnostics.Debug.WriteLine(x.ToString());
                    }
                }
            }

            // Reached after any failure or empty lookup. catalog may be null here, and it is
            // passed on as the preset for the schema dialog in CreateMetadata.
            if (bSuccess != true)
            {
                CreateMetadata(hMainWnd, tabFilePath, serverFilePath, catalog);
            }

            return String.Empty;
        }

        // -------------------------------- ViewMetadataByUID AS LONG --------------------
        //  
        //  This can be called to view the metadata associated with the current table
        //   that is currently active in the mapper window.
        // 
        // -------------------------------------------------------------------------------
        public static string ViewMetadataByUID(int hMainWnd, string uuid, string tabFilePath, string serverFilePath, string catalogServerUrl, string outputSchema)
        {
            // Shows the linked record when the uuid and server URL resolve to a record. Otherwise
            // it asks whether to search the servers, then opens the browser and searches for the
            // table's file name. The whole body, dialogs and browser opening included, runs under
            // one wait cursor, and every path returns an empty string.
            PreventFPUException();

            Server catalog = null;
            using (Utilities.WaitCursor waitCursor = new Utilities.WaitCursor())
            {
                Servers servers = LoadServers(serverFilePath);

                if (servers == null)
                    return "";

                bool? bSuccess = null;

                if (!string.IsNullOrEmpty(uuid) && !string.IsNullOrEmpty(catalogServerUrl))
                {
                    catalog = servers.FetchByURL(catalogServerUrl);

                    if (catalog == null)
                    {
                        bSuccess = false;
                    }

                    if (bSuccess == null)
                    {
                        try
                        {
                            ConfigurationData.TimeoutConfigurationData = LoadCatalogBrowserOptions().TimeoutConfigurationData;

                            Discovery discovery = new Discovery(new OGC_Service(catalog.Url, catalog.Capabilities, ConfigurationData.TimeoutConfigurationData));

                            GetRecordByIdResponse recordByIdResponse = discovery.GetRecordById(ElementSetType.Full,
                                                                outputSchema,
                                                                new string[] { uuid });

                            // A found record is shown at once; an empty answer marks the lookup as
                            // failed.
                            if (recordByIdResponse != null && recordByIdResponse.Records != null && recordByIdResponse.Records.Count > 0)
                            {
                                return ViewEditRecord(hMainWnd, catalog, recordByIdResponse);
                            }

                            bSuccess = false;

                        }
                        catch (Exception x)
                        {
                            bSuccess = false;
                            System.Diagnostics.Debug.WriteLine(x.ToString());
                        }
                    }
                }

                if (bSuccess != true)
                {
                    string strMsg;
                    // Null here means the uuid or URL was missing and selects the invalid
                    // association text; false, meaning an unknown server, a failed request or no
                    // record, selects the no association text.
                    if (bSuccess == null)
                    {
                        strMsg = GetResItemStr("MBX.TAB_METADATA_INVALID_ASSOCIATION");
                    }
                    else
                    {
                        strMsg = GetResItemStr("MBX.TAB_METADATA_NO_ASSOCIATION");
                    }

                    var result = System.Windows.MessageBox.Show(strMsg + "\r\n" +
                                    ResourceManager.GetString("MBX.TAB_METADATA_SEARCH_SERVERS"),
                                    ResourceManager.GetString("CatalogBrowser"),
                                    MessageBoxButton.OKCancel,
                                    MessageBoxImage.Question);

                    if (result == MessageBoxResult.Cancel)
                    {
                        return "";
                    }

                    // Opens or activates the browser without a preset catalog; if opening fails,
                    // the control stays null and the method returns.
                    SearchCatalogs(hMainWnd, serverFilePath, null);

                    if (_catalogBrowserUserControl == null)
                    {
                        return "";
                    }

                    string fileName = Path.GetFileName(tabFilePath);

                    // catalog is passed as resolved above, which is null when the URL was missing
                    // or not in the list; the search text is the file name without its folder.
                    _catalogBrowserUserControl.SearchForText(catalog, fileName);
                }
            }
            return "";
        }

        // -------------------------------- GetEditableServers AS LONGSTRING --------------------
        //  
        //  Get a copy of all servers that this user can edit
        // 
        // -------------------------------------------------------------------------------
        private static Servers GetEditableServers(string serverFilePath)
        {
            // Builds a new list holding those of the same server objects whose CanEdit is true, in
            // load order; the cached list itself is not changed.
            Servers servers = LoadServers(serverFilePath);
            Servers editableServers = new Servers();

            foreach (Server server in servers)
            {
                if (server.CanEdit)
                {
                    editableServers.Add(server);
                }
            }
            return editableServers;
        }

        // -------------------------------- OnRetrieveFrontWindow AS VOID --------
        //  
        //  This method is invoked whenever the catalog asks for the front-most
        //   mapper (TeltaTro) window information.  The interop code is called
        //   to retrieve this information, which is returned in a WindowListChangedEventArgs
        //   object.
        // 
        // -----------------------------------------------------------------------
        public static void OnRetrieveFrontWindow(object source, EventArgs eventArgs)
        {
            // The event arguments returned to us should be a MapWindowClosedEventArgs object
            // which we create and pass back to the UI.  This is a convenient way to be
            // consistent with the actions of the UI.  When a window is closed, the catalog
            // can select the closed window as being the active one forcibly.  When we collect
            // some new front wnd info here, we can actually make the active window the window
            // we're describing here.

            MapperWindowInfo frontWindow = GetFrontMapperWindowInfo();

            // The front window is queried afresh on each request and sent through
            // UpdateFrontWindow wrapped in closed-window event data.
            MapperWindowClosedEventArgs ufwArgs = new MapperWindowClosedEventArgs(frontWindow);
            UpdateFrontWindow(null, ufwArgs);
        }

        // -------------------------------- OnRetrieveMapperList AS VOID --------
        //  
        //  This method is invoked whenever the catalog asks for the list of
        //   current mapper (TeltaTro) windows.  The interop code is called
        //   to retrieve a WindowInfoItems that is returned in a
        //   WindowListChangedEventArgs object.
        // 
        // -----------------------------------------------------------------------
        public static void OnRetrieveMapperList(object source, RetrieveMapperListEventArgs eventArgs)
        {
            // Answers by calling the control's UpdateMapperList directly with a fresh scan of open
            // map windows, rather than raising the UpdateMapperList event, and ignores the request
            // arguments.
            List<MapperWindowInfo> windowInfos = GetOpenWindowInfos();

            _catalogBrowserUserControl.UpdateMapperList(windowInfos);
        }

        // -------------------------------- OnRetrieveMapperBBox AS VOID --------
        //  
        //  This method is invoked whenever the catalog asks for the mapper
        //   bounding box information; we simply query the interop helper
        //   and return the passed eventArgs with the new bounds.
        // 
        // -----------------------------------------------------------------------
        public static void OnRetrieveMapperBBox(object source, RetrieveBBoxEventArgs eventArgs)
        {
            // Sets BBox on the MapperWindowInfo that arrived in the request and sends that same
            // object back through UpdateMapperBBox with the flag false, where MapperChanged passes
            // true. A window ID of zero or below gives a null BBox.
            MapperWindowInfo mapperWindow = eventArgs.MapperWindow;

            int mapWndId = mapperWindow.ID;

            BoundingBox bbox = GetMapperBoundingBox(mapWndId);

            mapperWindow.BBox = bbox;

            UpdateBBoxEventArgs ubbArgs = new UpdateBBoxEventArgs(mapperWindow, false);
            UpdateMapperBBox(null, ubbArgs);
        }

        // -------------------------------- OnSetMapperWindowAsFront AS VOID --------
        //  
        //  This method is invoked whenever the catalog has new bounds for the 
        //   mapper window and the user changes [ctrl changes?] focus.
        // 
        // -----------------------------------------------------------------------
        public static void OnSetMapperWindowAsFront(object source, RetrieveBBoxEventArgs eventArgs)
        {
            // Brings the map window named in the request to the front in the host, by its ID.
            InteropHelper.SetFrontWindow(eventArgs.MapperWindow.ID);
        }

        // -------------------------------- OnRetrieveSelectionBBox AS VOID --------
        //  
        //  This method is invoked whenever the catalog asks for the selection
        //   bounding box information; we simply query the interop helper
        //   and return the passed eventArgs with the new bounds.
        // 
        // -----------------------------------------------------------------------
        public static void OnRetrieveSelectionBBox(object source, RetrieveBBoxEventArgs eventArgs)
        {
            BoundingBox bbox = null;

            MapperWindowInfo mapperWindow = eventArgs.MapperWindow;

            // The table returned by the selection inquiry is closed right after its bounds are
            // read. The bounds, null when the name is empty, are stored on the request's window
            // info and sent back through UpdateSelectionBBox with the flag false.
            string tableName = InteropHelper.GetSelectionInfo((int)TableQueryInformationCode.TableIsSelectableTable);

            bbox = GetSelectionBoundingBox(tableName);

            InteropHelper.CloseTable(tableName);

            mapperWindow.BBox = bbox;

            UpdateBBoxEventArgs ubbArgs = new UpdateBBoxEventArgs(mapperWindow, false);
            UpdateSelectionBBox(null, ubbArgs);
        }
        // ---------------------------------------- GetOpenWindowInfos AS LIST ------------------
        // 
        //  This function loops through the list of all open windows asking for details.
        //   If the window returned is a TeltaTro window, this is added to the return list.
        //
        // --------------------------------------------------------------------------------------
        public static List<MapperWindowInfo> GetOpenWindowInfos()
        {
            // Scans every open host window by index, turns each index into an ID, and keeps those
            // whose type inquiry parses to the map window type, in host order. int.Parse throws on
            // non-numeric text, which ends the scan with that exception.
            List<MapperWindowInfo> windowInfos = new List<MapperWindowInfo>();

            int numberOfOpenWindows = InteropHelper.GetNumberOfWindows();

            // TeltaTro window numbers run from 1 to the count, inclusive.
            for (int i = 1; i <= numberOfOpenWindows; i++)
            {
                int windowId = InteropHelper.GetWindowId(i);

                int wndType = int.Parse(InteropHelper.GetWindowInfo(windowId, (int)WindowInquireCode.WinInfoWindowType));

                if ((int)WindowTypeCode.MapWindowType == wndType)
                {
                    // Create a MapperWindowInfo object
                    string windowName = InteropHelper.GetWindowInfo(windowId, (int)WindowInquireCode.WinInfoWindowName);

                    windowInfos.Add(new MapperWindowInfo(windowId, windowName));
                }
            }

            return windowInfos;
        }

        // -------------------------------- FireErrorRaised AS VOID -------------
        //  
        //  Pass along a call to raise the error event to the catalog browser.
        //
        // ----------------------------------------------------------------------
        public static void FireErrorRaised(int errorCode, string errorMessage, string functionName)
        {
            // Forwards a host error to the browser as event data. Nothing happens when no handler
            // is attached, which is the case whenever the browser is not open.
            PreventFPUException();

            ErrorRaisedEventArgs e = new ErrorRaisedEventArgs(errorCode, errorMessage, functionName);

            if (ErrorRaised != null)
            {
                ErrorRaised(null, e);
            }
        }

        /// <summary>
        /// Acts on a distribution link from a record. With no viewer the link is handled as an
        /// unknown type; otherwise a handler is chosen for it. A web archive with saveOnly is only
        /// saved; every other case yields files to launch, worked through as a queue where each
        /// launch may append more files. Each table a launch opens is linked to the viewer's
        /// record, and the handler's Cleanup runs at the end whatever happened.
        /// </summary>
        public static void LaunchUrlDelegateMethod(IDistributionInfo distInfo, IRecordViewer viewer, bool saveOnly)
        {
            if (distInfo == null)
                return;

            IDistributionInfoHandler distinfohandler = null;
            try
            {
                if (viewer == null)
                {
                    distinfohandler = new UnknownDistributionInfoHandler();
                }
                else
                {
                    distinfohandler = DistributionInfoHandlers.GetHandler(distInfo);
                }

                if (distinfohandler is WebArchiveDistributionInfoHandler && saveOnly)
                {
                    WebArchiveDistributionInfoHandler wadih = distinfohandler as WebArchiveDistributionInfoHandler;
                    wadih.SaveAs(distInfo);
                }
                else
                {
                    List<FileLaunchInfo> toLaunch = distinfohandler.Handle(distInfo);

                    while (toLaunch != null && toLaunch.Count != 0)
                    {
                        // Taking from the front and appending to the end processes the files
                        // breadth-first; the loop runs as long as launches keep returning new
                        // files.
                        FileLaunchInfo fileLinfo = toLaunch[0];
                        toLaunch.RemoveAt(0);


                        IFileLauncher launcher = FileLaunchers.GetLauncher(fileLinfo);

                        try
                        {
                            string tableName = null;
                            // The launcher reports the name of any table it opened through the ref
                            // argument; null means no table was opened, so no link is written.
                            List<FileLaunchInfo> recurceinfos = launcher.Launch(fileLinfo, ref tableName);

                            if (tableName != null && viewer != null && viewer.CatalogServer != null)
                            {
                                SetTableMetadata(tableName, viewer.CatalogServer.Url, viewer.ID, viewer.OutputSchema);
                            }

                            if (recurceinfos != null && recurceinfos.Count != 0)
                            {
                                toLaunch.AddRange(recurceinfos);
                            }

                        }
                        catch (Exception x)
                        {
                            // A failure on one file shows a message naming that file, and the loop
                            // moves on to the next queued file.
                            string sMsg = "LANVARIO.MelsaNex.MetadataManager.MessageBox.Caption.UnableToLaunchFile";
                            System.Windows.MessageBox.Show(ResourceManager.GetString(sMsg, fileLinfo.FileInfo.FullName) + " : " + x.Message, CatalogServicesUI.ResourceManager.GetString("CatalogBrowser"),
                                MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        }
                    }
                }
            }
            catch (Exception x)
            {
                // Failures outside the per-file loop, such as choosing the handler, name the link
                // URL in the message instead of a file.
                string sMsg = "LANVARIO.MelsaNex.MetadataManager.MessageBox.Caption.UnableToLaunchFile";
                System.Windows.MessageBox.Show(ResourceManager.GetString(sMsg, distInfo.Url) + " : " + x.Message, CatalogServicesUI.ResourceManager.GetString("CatalogBrowser"),
                    MessageBoxButton.OK, MessageBoxImage.Asterisk);
            }
            finally
            {
                // Cleanup failures are only logged, so they never replace the outcome reported
                // above.
                try
                {
                    if (distinfohandler != null)
                    {
                        distinfohandler.Cleanup();
                    }
                }
                catch (Exception x)
                {
                    System.Diagnostics.Debug.WriteLine(x.ToString());
                }
            }
        }

        /// <summary>
        /// Maps the handler type chosen for a link to an action index for the browser. The checks
        /// run in order and the last match wins, so a handler that is an instance of several of
        /// these types gets the later index. A null link, no handler, or an exception leaves the
        /// result at -1. The handler is created only for this test and cleaned up afterwards.
        /// </summary>
        public static int DistributionOptionActionsDelegateMethod(IDistributionInfo distInfo)
        {
            int index = -1;     //Do File - Defaults to e_dostype_file in distributionoptionactions enum

            if (distInfo == null)
                return index;

            IDistributionInfoHandler distinfohandler = null;
            try
            {
                distinfohandler = DistributionInfoHandlers.GetHandler(distInfo);

                if (distinfohandler != null)
                {
                    if (distinfohandler is WebArchiveDistributionInfoHandler)
                    {
                        index = 1;  // View Web Page
                    }
                    if (distinfohandler is WmsDistributionInfoHandler)
                    {
                        index = 2;              // Add Map Layer
                    }
                    if (distinfohandler is WfsDistributionInfoHandler)
                    {
                        index = 3;     //Add WFS Service
                    }
                    if (distinfohandler is OpenStreetMapTileServerDistributionInfoHandler)
                    {
                        index = 4;     //Add Open Street Map
                    }
                    if (distinfohandler is TeltaTroRestTileServerDistributionInfoHandler)
                    {
                        index = 5;     //Add TeltaTro Spatial Data Server
                    }
                    if (distinfohandler is BingTileServerDistributionInfoHandler)
                    {
                        index = 6;     //Add Bing
                    }
                    if (distinfohandler is FileDistributionInfoHandler)
                    {
                        index = 7;     //Do File
                    }
                    if (distinfohandler is UnknownDistributionInfoHandler)
                    {
                        index = 0;     //View Web Page for unkown types.
                    }
                }
            }
            catch (Exception x)
            {
                System.Diagnostics.Debug.WriteLine(x.ToString());
            }
            finally
            {
                try
                {
                    if (distinfohandler != null)
                    {
                        distinfohandler.Cleanup();
                    }
                }
                catch (Exception x)
                {
                    System.Diagnostics.Debug.WriteLine(x.ToString());
                }
            }


            return index;
        }

        /// <summary>
        /// Returns the cached host application interface, or finds it. The COM object for the host
        /// is obtained once from the dispatch pointer, then its application list is searched for
        /// the registered name, ignoring case. It returns null when no name is registered or
        /// nothing matches, and a failed search is not cached, so later calls search again.
        /// </summary>
        internal static IMapBasicApplication GetOurMapBasicApplication()
        {
            if (_mbAppIfc != null)
            {
                return _mbAppIfc;
            }
            if (_miCom == null)
            {
                _miCom = (ITeltaTro2)Marshal.GetObjectForIUnknown(InteropServices.ProDispatchPtr);
                if (_miCom == null)
                {
                    return null;
                }
            }

            if (string.IsNullOrEmpty(_mbxName))
                return null;

            foreach (DMapBasicApplication dmap in _miCom.MBApplications)
            {
                if (String.Compare(_mbxName, dmap.Name, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    _mbAppIfc = dmap as IMapBasicApplication;
                    break;
                }
            }

            return _mbAppIfc;
        }

        /// <summary>
        /// Copies the overlay style from the cached options into host globals whose names start
        /// with m_bboxoverlay_, compared in lower case. The text after that prefix picks the style
        /// field; for example m_BBoxOverlay_Pen_Width becomes pen_width and receives the pen width
        /// as text. Other suffixes are skipped. Options must already be loaded; otherwise the null
        /// reference is caught and logged.
        /// </summary>
        internal static void SetDrawBoundsStyle(IMapBasicApplication mbAppIfc)
        {
            try
            {
                // Save width
                if (mbAppIfc != null)
                {
                    foreach (DMBGlobal dMBGlobal in mbAppIfc.MBGlobals)
                    {
                        string name = dMBGlobal.Name.ToLowerInvariant();
                        if (name.StartsWith("m_bboxoverlay_"))
                        {
                            IMBGlobal mBGlobal = dMBGlobal as IMBGlobal;
                            // 14 is the length of "m_bboxoverlay_", so the substring is the
                            // property suffix.
                            string prop = name.Substring(14);

                            switch (prop)
                            {
                                case "pen_width":
                                    mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Pen.Width.ToString();
                                    break;
                                case "pen_pattern":
                                    mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Pen.Pattern.ToString();
                                    break;
                                case "pen_color_red":
                                    mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Pen.Red.ToString();
                                    break;
                                case "pen_color_green":
                                    mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Pen.Green.ToString();
                                    break;
                                case "pen_color_blue":
                                    mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Pen.Blue.ToString();
                                    break;
                                case "lyrtranslucency":
                                    mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.LayerTranslucency.ToString();
                                    break;
                                case "brush_pattern":
                                    mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Brush.Pattern.ToString();
                                    break;
                                case "brush_fgcolor":
                                    mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Brush.ForegroundColor.ToString();
                                    break;
                                case "brush_bgcolor":
                                    mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Brush.BackgroundColor.ToString();
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                System.Diagnostics.Debug.WriteLine(x.ToString());
            }
        }

        /// <summary>
        /// Reverse of SetDrawBoundsStyle: each style global is read from the host, parsed as an
        /// integer and stored in the cached options, so a later write of the options file keeps the
        /// host's style.
        /// </summary>
        internal static void GetDrawBoundsStyle(IMapBasicApplication mbAppIfc)
        {
            try
            {
                // Save width
                if (mbAppIfc != null)
                {
                    foreach (DMBGlobal dMBGlobal in mbAppIfc.MBGlobals)
                    {
                        string name = dMBGlobal.Name.ToLowerInvariant();
                        if (name.StartsWith("m_bboxoverlay_"))
                        {
                            IMBGlobal mBGlobal = dMBGlobal as IMBGlobal;
                            string prop = name.Substring(14);

                            // A non-numeric value is skipped; the other style fields are still read.
                            int value;
                            if (!int.TryParse(mBGlobal.Value, out value))
                                continue;

                            switch (prop)
                            {
                                case "pen_width":
                                    _catalogBrowserOptions.BBoxOverlayStyle.Pen.Width = value;
                                    break;
                                case "pen_pattern":
                                    _catalogBrowserOptions.BBoxOverlayStyle.Pen.Pattern = value;
                                    break;
                                case "pen_color_red":
                                    _catalogBrowserOptions.BBoxOverlayStyle.Pen.Red = value;
                                    break;
                                case "pen_color_green":
                                    _catalogBrowserOptions.BBoxOverlayStyle.Pen.Green = value;
                                    break;
                                case "pen_color_blue":
                                    _catalogBrowserOptions.BBoxOverlayStyle.Pen.Blue = value;
                                    break;
                                case "lyrtranslucency":
                                    _catalogBrowserOptions.BBoxOverlayStyle.LayerTranslucency = value;
                                    break;
                                case "brush_pattern":
                                    _catalogBrowserOptions.BBoxOverlayStyle.Brush.Pattern = value;
                                    break;
                                case "brush_fgcolor":
                                    _catalogBrowserOptions.BBoxOverlayStyle.Brush.ForegroundColor = value;
                                    break;
                                case "brush_bgcolor":
                                    _catalogBrowserOptions.BBoxOverlayStyle.Brush.BackgroundColor = value;
                                    break;
                                default:
                                    break;
                            }
                        }
                    }
                }
            }
            catch (Exception x)
            {
                System.Diagnostics.Debug.WriteLine(x.ToString());
            }
        }

        /// <summary>
        /// Fills the host's overlay globals for one map window, then runs the host command
        /// "bbox_overlay". Corner values are written with the invariant culture, so -0.5 stays
        /// "-0.5" even under a locale that uses a decimal comma. When bounds is null, only map_id
        /// and action are written, and the corner, CRS and style globals keep their previous
        /// values. The action global gets the lower-cased enum name.
        /// </summary>
        private static void DrawBoundsOnMap(MapperWindowInfo mapper, BoundingBox bounds, DrawBoundsType drawType)
        {
            try
            {
                // A null mapper, or one with an ID of zero or below, is ignored, following the
                // same positive-ID rule as GetMapperBoundingBox.
                if (mapper == null || mapper.ID <= 0)
                {
                    return;
                }

                IMapBasicApplication mbAppIfc = GetOurMapBasicApplication();

                if (mbAppIfc != null)
                {
                    // BBox Overlay Globals
                    //      m_BBoxOverlay_llx
                    //      m_BBoxOverlay_lly
                    //      m_BBoxOverlay_urx
                    //      m_BBoxOverlay_ury
                    //      m_BBoxOverlay_Action  draw, erase, show
                    //      m_BBoxOverlay_Map_ID
                    foreach (DMBGlobal dMBGlobal in mbAppIfc.MBGlobals)
                    {
                        string name = dMBGlobal.Name.ToLowerInvariant();
                        if (name.StartsWith("m_bboxoverlay_"))
                        {
                            IMBGlobal mBGlobal = dMBGlobal as IMBGlobal;
                            string prop = name.Substring(14);

                            switch (prop)
                            {
                                case "llx":
                                    if (bounds != null)
                                    {
                                        mBGlobal.Value = bounds.LowerCornerXY.X.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    break;
                                case "lly":
                                    if (bounds != null)
                                    {
                                        mBGlobal.Value = bounds.LowerCornerXY.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    break;
                                case "urx":
                                    if (bounds != null)
                                    {
                                        mBGlobal.Value = bounds.UpperCornerXY.X.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    break;
                                case "ury":
                                    if (bounds != null)
                                    {
                                        mBGlobal.Value = bounds.UpperCornerXY.Y.ToString(System.Globalization.CultureInfo.InvariantCulture);
                                    }
                                    break;
                                case "csys":
                                    if (bounds != null)
                                    {
                                        // A missing CRS is sent as an empty string. When the
                                        // translator is loaded, it maps the external CRS name to
                                        // the TeltaTro form first.
                                        string value = (bounds.CoordinateReferenceSystem == null ? "" : bounds.CoordinateReferenceSystem);

                                        // bugfix #89684 2/26/18 - Don't delete "CatalogServicesUI.dll.config" at the time of install
                                        if (_coordSysTranslator != null)
                                        {
                                            value = _coordSysTranslator.ExternalToTeltaTro(value);
                                        }

                                        mBGlobal.Value = value;
                                    }
                                    break;
                                // Style Properties
                                case "pen_width":
                                    if (bounds != null)
                                    {
                                        mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Pen.Width.ToString();
                                    }
                                    break;
                                case "pen_pattern":
                                    if (bounds != null)
                                    {
                                        mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Pen.Pattern.ToString();
                                    }
                                    break;
                                case "pen_color_red":
                                    if (bounds != null)
                                    {
                                        mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Pen.Red.ToString();
                                    }
                                    break;
                                case "pen_color_green":
                                    if (bounds != null)
                                    {
                                        mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Pen.Green.ToString();
                                    }
                                    break;
                                case "pen_color_blue":
                                    if (bounds != null)
                                    {
                                        mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Pen.Blue.ToString();
                                    }
                                    break;
                                case "lyrtranslucency":
                                    if (bounds != null)
                                    {
                                        mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.LayerTranslucency.ToString();
                                    }
                                    break;
                                case "brush_pattern":
                                    if (bounds != null)
                                    {
                                        mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Brush.Pattern.ToString();
                                    }
                                    break;
                                case "brush_fgcolor":
                                    if (bounds != null)
                                    {
                                        mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Brush.ForegroundColor.ToString();
                                    }
                                    break;
                                case "brush_bgcolor":
                                    if (bounds != null)
                                    {
                                        mBGlobal.Value = _catalogBrowserOptions.BBoxOverlayStyle.Brush.BackgroundColor.ToString();
                                    }
                                    break;
                                // Common Properties
                                case "map_id":
                                    mBGlobal.Value = mapper.ID.ToString();
                                    break;
                                case "action":
                                    mBGlobal.Value = drawType.ToString().ToLowerInvariant();
                                    break;
                                default:
                                    break;
                            }
                        }
                    }

                    // Unwire our event from the catalog browser user control and do the overlay, then rewire
                    UpdateMapperBBox -= new UpdateMapperBBoxEventHandler(_catalogBrowserUserControl.OnUpdateMapperBBox);
                    // While the host command runs, the control's UpdateMapperBBox handler is
                    // detached, so any UpdateMapperBBox raised during the command, for example
                    // through MapperChanged, does not reach the control. The finally block
                    // reattaches it even if the command throws.
                    try
                    {
                        mbAppIfc.Do("bbox_overlay");
                    }
                    finally
                    {
                        UpdateMapperBBox += new UpdateMapperBBoxEventHandler(_catalogBrowserUserControl.OnUpdateMapperBBox);
                    }
                }
            }
            catch (Exception x)
            {
                System.Diagnostics.Debug.WriteLine(x.ToString());
            }
        }

        /// <summary>
        /// Live values are captured into the shared options before the dialog opens, so it starts
        /// from the current state, and that same object is written afterwards. Only an OK result
        /// writes the file and asks the host to rebuild its menus; on cancel nothing is written,
        /// but the captured values stay in the cached object.
        /// </summary>
        private static void ShowOptionsDialog()
        {
            // Need to get current values first
            CatalogBrowserOptions options = CaptureCatalogBrowserOptions();

            OptionsDialog od = new OptionsDialog(options);

            // This won't stay behind the TeltaTro main window without this
            if (_catalogBrowserUserControl != null)
            {
                SetWindowOwner(od, _catalogBrowserUserControl.OwnerHWnd);
            }

            if (od.ShowDialog() == true)
            {
                options.WriteToFile(_optionsFile);
                try
                {
                    IMapBasicApplication mbAppIfc = GetOurMapBasicApplication();

                    if (mbAppIfc != null)
                    {
                        mbAppIfc.Do("recreatemenus");
                    }
                }
                catch (Exception x)
                {
                    System.Diagnostics.Debug.WriteLine(x.ToString());
                }
            }
        }

        // -------------------------------- CreateMetadata AS VOID --------
        //  
        //  Creates a new MIMD Metadata record in the catalog from a table. 
        // -----------------------------------------------------------------------

        public static void CreateMetadata(int hMainWnd, string tablePath, string serverFilePath, Server catalogServer)
        {
            // Creates a record for a table in a chosen catalog, links it and shows it. The steps
            // are: load servers, let the user confirm schema and catalog (preset to catalogServer,
            // which may be null), check that the catalog offers the insert operation, build a
            // record from the table, insert it, store the returned identifier as table metadata,
            // then fetch the record by that identifier and open it. Each failure ends silently or
            // with a message.
            PreventFPUException();

            Servers servers = null;
            try
            {
                servers = LoadServers(serverFilePath);
            }
            catch (Exception x)
            {
                System.Diagnostics.Debug.WriteLine(x.ToString());
            }

            if (servers == null || servers.Count == 0)
            {
                return;
            }

            ConfigurationData.TimeoutConfigurationData = LoadCatalogBrowserOptions().TimeoutConfigurationData;
            SelectSchemaDialog selectSchemaDialog = new SelectSchemaDialog(servers);
            SetWindowOwner(selectSchemaDialog, (IntPtr)hMainWnd);
            selectSchemaDialog.Catalog = catalogServer;

            // An empty schema means the user cancelled. Otherwise the catalog chosen in the dialog
            // replaces the argument.
            string outputSchema = selectSchemaDialog.Display();

            if (string.IsNullOrEmpty(outputSchema))
            {
                return;
            }

            catalogServer = selectSchemaDialog.Catalog;

            Discovery discovery = null;

            try
            {
                discovery = new Discovery(new OGC_Service(catalogServer.Url, catalogServer.Capabilities, ConfigurationData.TimeoutConfigurationData));
            }
            catch (Exception x)
            {
                System.Windows.MessageBox.Show(x.Message, ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.Caption.CreateMetadata"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
                return;
            }

            Operation insertMIMDOperation = discovery.Service.SupportsOperation("LANVARIO.InsertMIMDMetadata");

            // A server without the insert operation ends the method without a message.
            if (insertMIMDOperation == null)
            {
                return;
            }
            string recordIdentifier = null;
            try
            {
                using (Utilities.WaitCursor insertingMetadata = new Utilities.WaitCursor())
                {
                    string identifier = string.Empty;
                    // The new record's identifier comes back through the ref parameter.
                    string newMIMDString = GetNewMIMDMetadata(tablePath, ref identifier);

                    // The request targets the service URL and carries the generated record text
                    // and the chosen schema. The identifier the server returns, not the one
                    // generated locally, is used from here on.
                    InsertMIMDRequest insertMIMD = new InsertMIMDRequest(discovery.Service.Url);
                    insertMIMD.MimdMetadata = newMIMDString;
                    insertMIMD.TargetSchema = outputSchema;

                    InsertMIMDResponse insertMIMDResponse = discovery.InsertMIMD(insertMIMD);

                    if (insertMIMDResponse == null || string.IsNullOrEmpty(insertMIMDResponse.RecordIdentifier))
                    {
                        System.Windows.MessageBox.Show(ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.Message.NoResponseForInsertMIMD"), CatalogServicesUI.ResourceManager.GetString("CatalogBrowser"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
                        return;
                    }
                    recordIdentifier = insertMIMDResponse.RecordIdentifier;

                    try
                    {
                        // The table name is the file name without extension, so C:\data\roads.tab
                        // gives roads. A failure to write the link is swallowed and does not stop
                        // the record from being fetched and shown.
                        string tableName = Path.GetFileNameWithoutExtension(tablePath);
                        SetTableMetadata(tableName, catalogServer.Url, recordIdentifier, outputSchema);
                    }
                    catch { }
                }
                GetRecordByIdResponse recordByIdResponse = null;
                using (Utilities.WaitCursor retrievingMetadata = new Utilities.WaitCursor())
                {
                    recordByIdResponse = discovery.GetRecordById(ElementSetType.Full,
                                                        outputSchema,
                                                        new string[] { recordIdentifier });
                }

                // When the fetch by identifier returns no records, the method ends without showing
                // anything.
                if (recordByIdResponse != null && recordByIdResponse.Records != null && recordByIdResponse.Records.Count > 0)
                {
                    ViewEditRecord(hMainWnd, catalogServer, recordByIdResponse);
                    return;
                }
            }
            catch (Exception x)
            {
                System.Windows.MessageBox.Show(x.Message, ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.Caption.CreateMetadata"), MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }
        }


        // -------------------------------- ViewEditRecord AS VOID --------
        //  
        //  Helper function to view a record, the caller is responsible for
        //  setting up table info if neccessary.
        // -----------------------------------------------------------------------

        private static string ViewEditRecord(int hMainWnd, Server catalogServer, GetRecordByIdResponse idr)
        {
            // Opens the first record of the response in a detail browser owned by the given main
            // window. Returns an empty string whether or not a viewer was found.
            string strUrl = string.Empty;

            IRecordViewer viewer = SchemaViewerFactory.GetViewerForRecord(ElementSetType.Full.ToString(), idr.Records[0].RawValue, new SchemaInfo(catalogServer));

            if (viewer == null)
            {
                return strUrl;
            }

            // Retrieve the last position of the detail window.  This is necessary so it happens
            // even if we didn't go through the catbrowser dialog for some reason, which we might
            // not.  The detail window position will retrieve the global default if nothing has
            // happened with the detail window since the catbrowser launched.
            System.Drawing.Rectangle r = RecordDetailWindow.GetWindowPosition();
            // A missing or empty saved detail position is replaced with the one from the options
            // before the window opens.
            if (r.Width <= 0 || r.Height <= 0)
            {
                CatalogBrowserOptions options = LoadCatalogBrowserOptions();
                RecordDetailWindow.SetWindowPosition(options.RecordDetailWindowPosition);
            }


            viewer.CatalogServer = catalogServer;

            // Call wires event handlers in the viewer to proper source page locations
            DetailRecordBrowser detailRecordBrowser = new DetailRecordBrowser(viewer, new SetWindowOwnerDelegate(new WindowOwner((IntPtr)hMainWnd).SetWindowOwner), new DistributionInfoLauncher());
            detailRecordBrowser.ViewDetailsNoGetRecord();
            return String.Empty;
        }


        // ------------------------------ GetNewMimdMetadata AS LONG -----------------------------------
        // 
        //  This function assembles a temporary MIMD metadata record with as much information as possible.
        //   The metadata is returned set to a valid record.
        // 
        // ----------------------------------------------------------------------------------------------
        private static string GetNewMIMDMetadata(string tabFileFullName, ref string identifier)
        {
            // Fills a new schema object from the table's host information, passes its identifier
            // back through the ref argument, and returns the object's XML text.
            MimdSchema mimd = new MimdSchema();

            identifier = SetValuesFromTabFile(tabFileFullName, mimd); 

            return mimd.WriteXML();
        }

        // ------------------------------ SetValuesFromTabFile AS VOID -----------------------------------
        // 
        //  This function assembles a temporary MIMD metadata record with as much information as possible.
        //   The metadata record is set to a valid record and returned in the newMIMD byref parameter
        // 
        // ----------------------------------------------------------------------------------------------
        public static string SetValuesFromTabFile(string tabFileFullName, MimdSchema mimd)
        {
            // A fresh GUID identifier is set first, so the returned identifier exists even if a
            // later step throws. The remaining steps fill coordinate system, mappable flag, file
            // dates, bounds, table type, title and file path in that order; the first exception
            // stops the rest, is logged, and leaves the partly filled object as it is.
            try
            {
                mimd.Identifier = Guid.NewGuid().ToString();

                string tableName = Path.GetFileNameWithoutExtension(tabFileFullName);

                SetCoordSys(tableName, mimd);

                // TeltaTro reports the mappable flag as the text "T". Anything else counts as not
                // mappable.
                mimd.Mappable = (InteropHelper.GetTableInfo(tableName, (int)TableInquireCode.MappableCode) == "T") ? true : false;

                // Creation and modification dates come from the file system for the full path, not
                // from the host.
                mimd.CreatedDateStamp = File.GetCreationTime(tabFileFullName);
                mimd.ModifiedDateStamp = File.GetLastWriteTime(tabFileFullName);
                double lowerLeftLongitude = 0.0;
                double lowerLeftLatitude = 0.0;
                double upperRightLongitude = 0.0;
                double upperRightLatitude = 0.0;

                // Bounds come from the same selection-bounds call as GetSelectionBoundingBox,
                // keyed by table name, and are converted from double to decimal for the schema.
                InteropHelper.GetSelectionBoundsWGS84(tableName,
                                ref lowerLeftLongitude,
                                ref lowerLeftLatitude,
                                ref upperRightLongitude,
                                ref upperRightLatitude);

                mimd.BoundingBox = new MimdSchemaProvider.BoundingBox((decimal)lowerLeftLongitude,
                                    (decimal)lowerLeftLatitude,
                                    (decimal)upperRightLongitude,
                                    (decimal)upperRightLatitude);


                // The host's table type text is parsed as an integer. A linked table or an
                // unlisted type leaves TableType unset, and non-numeric text throws, which ends
                // the fill.
                switch (int.Parse(InteropHelper.GetTableInfo(tableName, (int)TableInquireCode.TableType)))
                {
                    case (int)TableInquireCode.NativeTable:
                        mimd.TableType = "Native";
                        break;

                    case (int)TableInquireCode.RestrictedViewTable:
                        mimd.TableType = "ResultSet";
                        break;

                    case (int)TableInquireCode.BaseDatabaseTable:
                        mimd.TableType = "View";
                        break;

                    case (int)TableInquireCode.RasterTable:
                        mimd.TableType = "Raster";
                        break;

                    case (int)TableInquireCode.LinkedTable:
                        break;

                    case (int)TableInquireCode.WMSTable:
                        mimd.TableType = "Wms";
                        break;

                    case (int)TableInquireCode.WFSTable:
                        mimd.TableType = "Wfs";
                        break;

                    case (int)TableInquireCode.FMETable:
                        mimd.TableType = "Fme";
                        break;
                }

                mimd.Title = tableName;

                // let title = table name (TeltaTro generated) unless teltatro applied name to TeltaTro Legend Name
                //      then it should override other names

                string lText = InteropHelper.GetTableInfo(tableName, (int)TableInquireCode.ExLegendTextCode);

                // A non-empty legend text replaces the table name as the title.
                if (!string.IsNullOrEmpty(lText))
                {
                    mimd.Title = lText;
                }

                string truncatedPath = null;
                // When the file lies under a share, the path becomes the share's UNC root plus the
                // folders below it. For example, C:\data\roads.tab with C:\data shared as data
                // gives \\MACHINE\data\roads.tab; with no share the local path is kept.
                mimd.FilePath = GetUNCPath(tabFileFullName, ref truncatedPath);
                if (string.IsNullOrEmpty(mimd.FilePath))
                    mimd.FilePath = tabFileFullName;
                else
                {
                    mimd.FilePath += truncatedPath;
                }
            }
            catch (Exception x)
            {
                System.Diagnostics.Debug.WriteLine(x.ToString());
            }

            return mimd.Identifier;
        }

        // -------------------------------- GetUNCPath AS STRING --------
        //  
        //  Gets the UNC path corresponding to the path passed in.  The passed
        //   in path is terminated at the shared folder point, and the
        //   form UNCMachinename\sharedDriveName is returned.  If no UNC can
        //   be found, an empty string is returned.
        // 
        // -----------------------------------------------------------------------

        public static string GetUNCPath(string path, ref string truncatedPath)
        {
            // Walks from the full path toward the drive root, asking WMI's Win32_Share for a share
            // whose path equals the current path. On the first match it returns \\computer
            // name\share name, and truncatedPath holds the tail removed while walking up, for the
            // caller to append. Returns an empty string when no share is found; a null or empty
            // path throws ArgumentNullException.
            string strUNCPath = string.Empty;

            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentNullException("path");
            }

            // Walk up the folder tree one level per pass until a share is found or nothing is
            // left. For example, C:\data\roads.tab is tried first, then C:\data, then C:. A drive
            // root such as "C:" has length 2, so it is still queried. Its parent is the empty
            // string, which ends the loop. The searcher and each result collection are disposed
            // when done with.
            using (ManagementF.ManagementObjectSearcher mos = new ManagementF.ManagementObjectSearcher())
            while (path.Length >= 2)
            {
                // Query for shared drive corresponding to the path being searched
                //  e.g. select * FROM Win32_Share where path = 'C:\'
                if (path.Length > 2)
                    mos.Query.QueryString = "SELECT Name FROM Win32_share WHERE path ='" + path.Replace(@"\", @"\\").Replace("'", @"\'") + "'";
                else
                    mos.Query.QueryString = "SELECT Name FROM Win32_share WHERE path ='" + path.Replace(@":", @":\\") + "'";

                // Only a single matching share counts; zero or several matches for the same path
                // move on to the parent folder.
                using (ManagementF.ManagementObjectCollection moc = mos.Get())
                if (moc.Count == 1)
                {
                    foreach (ManagementF.ManagementObject mo in moc)
                    {
                        // The share name is combined with the local computer name from
                        // SystemInformation.
                        strUNCPath = @"\\" + WinForm.SystemInformation.ComputerName + @"\" + mo["Name"];
                        break;
                    }

                    break;
                }

                path = GetParentFolderPath(path, ref truncatedPath);
            }

            return strUNCPath;
        }

        /// <summary>
        /// Cuts the path at its last backslash: the removed tail, starting with the backslash, is
        /// put in front of truncatedPath and the head is returned. For C:\data\roads.tab it returns
        /// C:\data and truncatedPath becomes \roads.tab; a further call on C:\data returns C: and
        /// truncatedPath becomes \data\roads.tab. With no backslash after the first character it
        /// returns an empty string and leaves truncatedPath unchanged.
        /// </summary>
        private static string GetParentFolderPath(string strPath, ref string truncatedPath)
        {
            string parPath = strPath;

            parPath.TrimEnd('\\');

            string strParentPath = string.Empty;
            int index = strPath.LastIndexOf(@"\");

            if (index > 0)
            {
                truncatedPath = strPath.Substring(index, strPath.Length - index) + (truncatedPath == null ? "" : truncatedPath);
                strParentPath = strPath.Substring(0, index);

                strParentPath.TrimEnd('\\');
            }

            return strParentPath;
        }

        private static void SetTableMetadata(string tableName, string catalogServerUrl, string recordId, string outputSchema)
        {
            // Server URL and record ID are both required, and neither may be longer than the host
            // keeps (239 characters), so no table gets half a link. The schema key is only written
            // when outputSchema is given.
            if (tableName == null || catalogServerUrl == null || recordId == null || catalogServerUrl.Length > 239 || recordId.Length > 239)
                return;

            // Each key is a common prefix from resources joined with a per-field suffix, also from
            // resources, so the key names live in the resource file; a failing lookup gives an
            // empty part through GetResItemStr.
            string key = GetResItemStr("MBX.TAB_METADATA_KEY");

            string k0 = key + GetResItemStr("MBX.TAB_METADATA_KEY_SERVER_URL");
            string k1 = key + GetResItemStr("MBX.TAB_METADATA_KEY_RECORD_ID");
            string k2 = key + GetResItemStr("MBX.TAB_METADATA_KEY_SCHEMA_URI");

            try
            {
                // The URL is written first, then the ID, then the schema. If a write throws, the
                // later keys are skipped and the error is only logged, so a table can be left with
                // just the URL.
                InteropHelper.SetTableMetadata(tableName, k0, catalogServerUrl);
                InteropHelper.SetTableMetadata(tableName, k1, recordId);
                if (outputSchema != null)
                {
                    InteropHelper.SetTableMetadata(tableName, k2, outputSchema);
                }
            }
            catch (Exception x)
            {
                Debug.WriteLine(x.ToString());
            }

        }

        /// <summary>
        /// Reads the table's CoordSys and datum strings from the host and stores a code and a code
        /// space on the record. An empty CoordSys leaves both null. For example, an EPSG match of
        /// 4326 stores code 4326 with the code space epsg.
        /// </summary>
        private static void SetCoordSys(string tableName, MimdSchema mimd)
        {
            string coordSysStr = InteropHelper.GetTableInfo(tableName, (int)TableInquireCode.CoordinateString);
            string datumStr = InteropHelper.GetTableInfo(tableName, (int)TableInquireCode.DatumString);

            string code = null, codeSpace = null;
            if (!string.IsNullOrEmpty(coordSysStr))
            {
                string epsg = InteropHelper.GetEPSGFromCoordSys(coordSysStr);

                // The coordinate system is resolved in three steps: the EPSG code, then the
                // TeltaTro PRJ string, then the raw CoordSys string with the datum string as code
                // space. "-1" and null both mean no EPSG match.
                if (epsg == null || epsg.Equals("-1"))
                {
                    // If we couldn't find it in our translation table, try querying TeltaTro
                    code = InteropHelper.GetCoordSysStringToPRJ(coordSysStr);
                    // The host's PRJ string is tried next and is tagged with the code space
                    // teltatro.
                    codeSpace = "teltatro";
                    if (string.IsNullOrEmpty(code))
                    {
                        // As a last measure, return the value and the ds number for the coordinate system
                        code = coordSysStr;
                        // As the last fallback, the code space holds the datum string rather than
                        // a fixed name.
                        codeSpace = datumStr;
                    }
                }
                else
                {
                    code = epsg;
                    codeSpace = "epsg";
                }
            }

            mimd.CoordinateSystem.Code = code;
            mimd.CoordinateSystem.CodeSpace = codeSpace;
        }
    }
}
