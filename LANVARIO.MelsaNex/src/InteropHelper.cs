using System.Globalization;
using static TeltaTro.MelsaNex.Interop.InteropServices;

namespace LANVARIO.MelsaNex
{
    /// <summary>
    /// Helper class for obtaining TeltaTro objects, metadata, etc
    /// </summary>
    internal static class InteropHelper
    {
        /// <summary>
        /// Format string for calling the TeltaTro command WindowInfo()
        /// </summary>
        public const string WINDOW_INFO_COMMAND_FORMAT = "WindowInfo({0},{1})";

        /// <summary>
        /// Format string for calling the TeltaTro IDE command WindowId()
        /// </summary>
        public const string WINDOW_ID_COMMAND_FORMAT = "WindowId({0})";

        /// <summary>
        /// Format string for calling the TeltaTro command SelectionInfo()
        /// </summary>
        public const string SELECTION_INFO_COMMAND_FORMAT = "SelectionInfo({0})";

        /// <summary>
        /// Format string for calling the TeltaTro command SessionInfo()
        /// </summary>
        public const string SESSION_INFO_COMMAND_FORMAT = "SessionInfo({0})";

        /// <summary>
        /// Format string for calling the TeltaTro command SystemInfo()
        /// </summary>
        public const string SYSTEM_INFO_COMMAND_FORMAT = "SystemInfo({0})";

        /// <summary>
        /// The TeltaTro IDE command NumWindows()
        /// </summary>
        public const string NUM_WINDOWS = "NumWindows()";

        /// <summary>
        /// The Teltatro IDE command FrontWindow()
        /// </summary>
        public const string FRONT_WINDOW = "FrontWindow()";

        /// <summary>
        /// Format string for setting a window front in the UI
        /// </summary>
        public const string SET_WINDOW_FRONT_FORMAT = "Set Window {0} Front";

        /// <summary>
        /// String used in eval command to call mapper info functions
        /// </summary>
        public const string MAPPER_INFO_FORMAT = "MapperInfo({0}, {1})";
        /// <summary>
        /// String using in eval command to call layer info functions
        /// </summary>
        public const string LAYER_INFO_FORMAT = "LayerInfo({0}, {1}, {2})";

        /// <summary>
        /// Format string to remove the table from the tables list
        /// </summary>
        public const string CLOSE_TABLE_FORMAT = "close table {0}";

        /// <summary>
        /// Format string to call libraryserviceinfo function
        /// </summary>
        public const string LIBRARYSERVICE_INFO_FORMAT = "libraryserviceinfo({0})";

        /// <summary>
        /// Gets the TeltaTro window identifier of the front window. Returns 0 if there are no open windows.
        /// </summary>
        /// <returns></returns>
        public static int GetFrontWindow()
        {
            // FrontWindow() returns the id as text, so int.Parse throws if the host ever answers
            // with something non-numeric; a result of 0 means no window is open.
            string res = TeltaTroApplication.Eval(FRONT_WINDOW);

            return int.Parse(res);
        }

        /// <summary>
        /// Sets the specified window as the one in front in TeltaTro.
        /// </summary>
        /// <param name="windowId">The window ID.</param>
        public static void SetFrontWindow(int windowId)
        {
            // The id is formatted with the current culture, which is harmless for an integer but
            // means no quoting is applied, so the value must be a plain window id.
            string command = string.Format(SET_WINDOW_FRONT_FORMAT, windowId);
            TeltaTroApplication.Do(command);
        }

        /// <summary>
        /// Calls the TeltaTro IDE command WindowId() to get the window identifier.
        /// </summary>
        /// <param name="windowNumber">Window number in window order.</param>
        /// <returns>
        /// Returns the window identifier which must be then passed to the calls to WindowInfo(). When no window exists with the specified sequence number, zero is returned.
        /// </returns>
        public static int GetWindowId(int windowNumber)
        {
            // Window numbers count in window order starting at 1; the returned id, not the number,
            // is what WindowInfo() and the other calls expect.
            string res = TeltaTroApplication.Eval(string.Format(WINDOW_ID_COMMAND_FORMAT, windowNumber));

            return int.Parse(res);
        }

        /// <summary>
        /// Gets the type of the window of specified id.
        /// </summary>
        /// <param name="windowId">The window id.</param>
        /// <returns></returns>
        private static int GetWindowType(int windowId)
        {
            // The raw WindowInfo result is parsed as an integer, so this only works for attributes
            // whose answer is numeric, such as the window type.
            string res = GetWindowInfo(windowId, WindowAttributes.InfoType);

            return int.Parse(res);
        }

        /// <summary>
        /// Calls the method TeltaTroApplication.Eval with the passed in attributes with the specified format parameters filled in
        /// </summary>
        /// <param name="windowId">Map Window Id</param>
        /// <param name="attribute">Attribute</param>
        /// <returns></returns>
        public static string GetWindowInfo(int windowId, int attribute)
        {
            // The id is passed through as text so the same command format can also take a window
            // name.
            return GetWindowInfo(windowId.ToString(), attribute);
        }

        /// <summary>
        /// Gets the window info.
        /// </summary>
        /// <param name="windowName">Name of the window.</param>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        public static string GetWindowInfo(string windowName, int attribute)
        {
            // The window name is inserted unquoted, so it must already be a valid MapBasic
            // expression such as an id or a bare window name.
            string command = string.Format(WINDOW_INFO_COMMAND_FORMAT, windowName, attribute);
            return TeltaTroApplication.Eval(command);
        }

        /// <summary>
        /// Calls the TeltaTro command NumWindows() to get the total number of windows.
        /// </summary>
        /// <returns></returns>
        public static int GetNumberOfWindows()
        {
            string res = TeltaTroApplication.Eval(NUM_WINDOWS);

            return int.Parse(res);
        }

        /// <summary>
        /// Gets the selection info.
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        public static string GetSelectionInfo(int attribute)
        {
            string command = string.Format(SELECTION_INFO_COMMAND_FORMAT, attribute);
            return TeltaTroApplication.Eval(command);
        }

        /// <summary>
        /// Calls method TeltaTroApplication.Eval with the passed in attributes with the specified format parameters filled in
        /// </summary>
        /// <param name="windowId"></param>
        /// <param name="layerNumber"></param>
        /// <param name="attribute"></param>
        /// <returns></returns>
        public static string GetLayerInfo(int windowId, int layerNumber, int attribute)
        {
            string command = string.Format(LAYER_INFO_FORMAT, windowId, layerNumber, attribute);
            return TeltaTroApplication.Eval(command);
        }

        /// <summary>
        /// Closes the table.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        public static void CloseTable(string tableName)
        {
            string command = string.Format(CLOSE_TABLE_FORMAT, tableName);
            TeltaTroApplication.Do(command);
        }

        /// <summary>
        /// Calls the TeltaTroApplication.Eval method to get LibraryService property to check if the LibraryServer Service is ON or OFF
        /// </summary>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        public static string GetLibraryServiceInfo(int attribute)
        {
            string command = string.Format(LIBRARYSERVICE_INFO_FORMAT, attribute);
            return TeltaTroApplication.Eval(command);
        }

        /// <summary>
        /// Gets the system info.
        /// </summary>
        /// <param name="attributes">The attributes.</param>
        /// <returns></returns>
        public static string GetSystemInfo(int attributes)
        {
            string command = string.Format(SYSTEM_INFO_COMMAND_FORMAT, attributes);
            return TeltaTroApplication.Eval(command);
        }

        /// <summary>
        /// Returns the TeltaTro application version
        /// </summary>
        /// <returns>TeltaTro application version</returns>
        public static string GetAppVersion()
        {
            return GetSystemInfo(SystemAttributes.AppVersion);
        }

        /// <summary>
        /// Gets current teltatro char set encoding.
        /// </summary>
        /// <returns></returns>
        public static string GetCharSet()
        {
            return GetSystemInfo(SystemAttributes.CharSet);
        }

        /// <summary>
        /// Gets the mapper info.
        /// </summary>
        /// <param name="windowId">The window id.</param>
        /// <param name="infoType">Type of the info.</param>
        /// <returns></returns>
        public static string GetMapperInfo(int windowId, int infoType)
        {
            string command = string.Format(MAPPER_INFO_FORMAT, windowId, infoType);
            return TeltaTroApplication.Eval(command);
        }

        /// <summary>
        /// Gets the coord system info for the window.
        /// </summary>
        /// <param name="windowId">The window id.</param>
        public static string GetMapperCoordSys(int windowId)
        {
            return GetMapperInfo(windowId, MapperInfoType.CoordSysClause);
        }

        /// <summary>
        /// Gets the TeltaTro distance unit.
        /// </summary>
        /// <param name="windowId">The window id.</param>
        /// <returns></returns>
        public static string GetMapperDistanceUnit(int windowId)
        {
            return GetMapperInfo(windowId, 12);
        }

        /// <summary>
        /// Gets the zoom for the window.
        /// </summary>
        /// <param name="windowId">The window id.</param>
        public static double GetMapperZoom(int windowId)
        {
            // Parsing uses the invariant culture because the host returns numbers with a period as
            // decimal separator; a comma-decimal locale would otherwise misread 1234.5 as 12345.
            return double.Parse(GetMapperInfo(windowId, MapperInfoType.Zoom), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the center x for the window.
        /// </summary>
        /// <param name="windowId">The window id.</param>
        public static double GetMapperCenterX(int windowId)
        {
            return double.Parse(GetMapperInfo(windowId, MapperInfoType.CenterX), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the center y for the window.
        /// </summary>
        /// <param name="windowId">The window id.</param>
        public static double GetMapperCenterY(int windowId)
        {
            return double.Parse(GetMapperInfo(windowId, MapperInfoType.CenterY), NumberStyles.Float, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Gets the center x and y for the window.
        /// </summary>
        /// <param name="windowId">The window id.</param>
        public static void GetMapperCenterXY(int windowId, ref double x, ref double y)
        {
            x = GetMapperCenterX(windowId);
            y = GetMapperCenterY(windowId);
        }

        /// <summary>
        /// Gets the mapper bounds, the min x and y, and the max x and y.
        /// </summary>
        /// <param name="windowId">The window id.</param>
        /// <param name="minx">The minx.</param>
        /// <param name="miny">The miny.</param>
        /// <param name="maxx">The maxx.</param>
        /// <param name="maxy">The maxy.</param>
        public static void GetMapperBounds(int windowId, 
            ref double minx, 
            ref double miny, 
            ref double maxx, 
            ref double maxy)
        {
            // Any parse or host failure is swallowed and leaves the ref arguments with whatever
            // values the caller passed in, so callers should preset them to sentinel values.
            try
            {
                // The four bounds are read one after another; if a later read fails, the earlier
                // outputs are already overwritten while the rest keep their old values.
                minx = double.Parse(GetMapperInfo(windowId, MapperInfoType.BoundsXLow), NumberStyles.Float, CultureInfo.InvariantCulture);
                miny = double.Parse(GetMapperInfo(windowId, MapperInfoType.BoundsYLow), NumberStyles.Float, CultureInfo.InvariantCulture);
                maxx = double.Parse(GetMapperInfo(windowId, MapperInfoType.BoundsXHigh), NumberStyles.Float, CultureInfo.InvariantCulture);
                maxy = double.Parse(GetMapperInfo(windowId, MapperInfoType.BoundsYHigh), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            catch (System.Exception)
            {}
        }

        /// <summary>
        /// Gets the selection bounds, the min x and y, and the max x and y.
        /// </summary>
        /// <param name="tableName">The table name.</param>
        /// <param name="minx">The minx.</param>
        /// <param name="miny">The miny.</param>
        /// <param name="maxx">The maxx.</param>
        /// <param name="maxy">The maxy.</param>
        public static void GetSelectionBounds(string tableName,
            ref double minx,
            ref double miny,
            ref double maxx,
            ref double maxy)
        {
            try
            {
                // These are the bounds of the whole named table as reported by TableInfo, so
                // passing the selection table name gives the selection extent.
                minx = double.Parse(GetTableInfo(tableName, TableAttributes.TableBoundsXMin), NumberStyles.Float, CultureInfo.InvariantCulture);
                miny = double.Parse(GetTableInfo(tableName, TableAttributes.TableBoundsYMin), NumberStyles.Float, CultureInfo.InvariantCulture);
                maxx = double.Parse(GetTableInfo(tableName, TableAttributes.TableBoundsXMax), NumberStyles.Float, CultureInfo.InvariantCulture);
                maxy = double.Parse(GetTableInfo(tableName, TableAttributes.TableBoundsYMax), NumberStyles.Float, CultureInfo.InvariantCulture);
            }
            catch (System.Exception)
            { }
        }

        /// <summary>
        /// Gets the mapper bounds, the min x and y, and the max x and y in WGS84.
        /// </summary>
        /// <param name="windowId">The window id.</param>
        /// <param name="minx">The minx.</param>
        /// <param name="miny">The miny.</param>
        /// <param name="maxx">The maxx.</param>
        /// <param name="maxy">The maxy.</param>
        public static void GetMapperBoundsWGS84(int windowId,
            ref double minx,
            ref double miny,
            ref double maxx,
            ref double maxy)
        {
            // MapperInfo and TableInfo report coordinates in the session coordinate system, so it
            // is switched to longitude/latitude for the reads and then restored.
            string csys = GetSessionCoordSys();
            SetSessionCoordSys("Earth Projection 1, 104");
            GetMapperBounds(windowId, ref minx, ref miny, ref maxx, ref maxy);
            // Restoring is not in a finally block, but the bounds read swallows its own
            // exceptions, so the restore runs unless setting the coordinate system itself throws.
            SetSessionCoordSys(csys);
        }

        /// <summary>
        /// Gets the slection bounds, the min x and y, and the max x and y in WGS84.
        /// </summary>
        /// <param name="tableName">The table name.</param>
        /// <param name="minx">The minx.</param>
        /// <param name="miny">The miny.</param>
        /// <param name="maxx">The maxx.</param>
        /// <param name="maxy">The maxy.</param>
        public static void GetSelectionBoundsWGS84(string tableName,
            ref double minx,
            ref double miny,
            ref double maxx,
            ref double maxy)
        {
            string csys = GetSessionCoordSys();
            SetSessionCoordSys("Earth Projection 1, 104");
            GetSelectionBounds(tableName, ref minx, ref miny, ref maxx, ref maxy);
            SetSessionCoordSys(csys);
        }


        /// <summary>
        /// Gets the session distance unit.
        /// </summary>
        /// <returns></returns>
        public static string GetSessionDistanceUnit()
        {
            string command = string.Format(SESSION_INFO_COMMAND_FORMAT, SessionAttributes.DistanceUnits);
            return TeltaTroApplication.Eval(command);
        }

        /// <summary>
        /// Sets the session distance unit.
        /// </summary>
        /// <param name="unit">The unit.</param>
        public static void SetSessionDistanceUnit(string unit)
        {
            // The unit is placed inside double quotes without escaping, so it must not contain a
            // quote character.
            string command = string.Format("Set Distance Units \"{0}\"", unit);
            TeltaTroApplication.Do(command);
        }

        /// <summary>
        /// Gets the session coord system.
        /// </summary>
        /// <returns></returns>
        public static string GetSessionCoordSys()
        {
            string command = string.Format(SESSION_INFO_COMMAND_FORMAT, SessionAttributes.CoordSysClause);
            return TeltaTroApplication.Eval(command);
        }

        /// <summary>
        /// Sets the session coord sys.
        /// </summary>
        /// <param name="csys">The CSYS.</param>
        public static void SetSessionCoordSys(string csys)
        {
            // The clause is inserted verbatim after Set CoordSys, so it must be a complete clause
            // such as the text returned by GetSessionCoordSys.
            TeltaTroApplication.Do(string.Format("Set CoordSys {0}", csys));
        }

        /// <summary>
        /// Gets a formatted string.
        /// </summary>
        /// <param name="numericString">A numeric string.</param>
        /// <returns></returns>
        public static string GetFormattedString(string numericString)
        {
            return TeltaTroApplication.Eval(string.Format("FormatNumber$({0})", numericString));
        }

        /// <summary>
        /// Sets the view.
        /// </summary>
        /// <param name="windowId">The window id.</param>
        /// <param name="centerX">The center X.</param>
        /// <param name="centerY">The center Y.</param>
        /// <param name="mapperZoom">The mapper zoom.</param>
        /// <param name="unit">Distance unit to be used for mapper zoom.</param>
        /// <param name="csys">The CSYS.</param>
        public static void SetView(int windowId, string centerX, string centerY, string mapperZoom, string unit, string csys)
        {
            // Center coordinates are interpreted in the session coordinate system, so the
            // requested one is applied only for this command and the original is put back
            // afterwards.
            string originalCoordSys = GetSessionCoordSys();
            SetSessionCoordSys(csys);
            try
            {
                // Center and zoom are passed as strings and inserted unchanged, so they must already
                // use the MapBasic number format with a period decimal separator.
                string command = string.Format("Set Map Window {0} Center ( {1}, {2} ) Zoom {3} Units \"{4}\"", windowId, centerX, centerY, mapperZoom, unit);
                TeltaTroApplication.Do(command);
            }
            finally
            {
                SetSessionCoordSys(originalCoordSys);
            }
        }

        /// <summary>
        /// Gets a window id for a TeltaTro map window.
        /// </summary>
        /// <returns></returns>
        public static int GetMapWindowId()
        {
            // Only the front window is checked; a map window lying behind another window still
            // yields 0.
            int windowId = GetFrontWindow();
            if (windowId == 0)
            {
                //no windows are open
                return 0;
            }
            int windowType = GetWindowType(windowId);
            if (windowType != WindowTypes.Mapper)
            {
                return 0;
            }
            return windowId;
        }

        /// <summary>
        /// Gets the number of tables.
        /// </summary>
        /// <returns></returns>
        public static int GetNumTables()
        {
            // The format argument is ignored because the string has no placeholder.
            string command = string.Format("NumTables()", 1);
            return int.Parse(TeltaTroApplication.Eval(command));
        }

        /// <summary>
        /// Gets the table info.
        /// </summary>
        /// <param name="table_id">The table_id.</param>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        private static string GetTableInfo(int table_id, int attribute)
        {
            return GetTableInfo(table_id.ToString(), attribute);
        }

        /// <summary>
        /// Gets the table info.
        /// </summary>
        /// <param name="tablename">Name of the table.</param>
        /// <param name="attribute">The attribute.</param>
        /// <returns></returns>
        public static string GetTableInfo(string tablename, int attribute)
        {
            string command = string.Format("TableInfo({0}, {1})", tablename, attribute);
            return TeltaTroApplication.Eval(command);
        }

        /// <summary>
        /// Gets the name of the table info.
        /// </summary>
        /// <param name="table_id">The table_id.</param>
        /// <returns></returns>
        public static string GetTableInfoName(int table_id)
        {
            return GetTableInfo(table_id, TableAttributes.TableName);
        }

        /// <summary>
        /// Shows the coordinate system dialog and allows the user to select a new coordinate system as the 
        /// Set CoordSys clause. If the user pressed OK on the dialog the result is either "Layer 1", "NonEarth Units "<unit>", "Earth Projections <projection number>, <projection parameters>", "Layout", "Table <table name>" or "Window <window id>.
        /// If the user pressed cancel on the dialog, the result is <em>null</em>.
        /// </summary>
        public static string SelectCoordinateSystem()
        {
            // The empty first argument opens the dialog with no preselected projection.
            return TeltaTroApplication.Eval("ChooseProjection$(\"\", True)");
        }

        /// <summary>
        /// Gets the a unique temporary file name for a file.
        /// </summary>
        /// <returns></returns>
        public static string GetTemporaryFileName()
        {
            return TeltaTroApplication.Eval("TempFileName$(\"\")");
        }

        /// <summary>
        /// Generates the coord sys from EPSG.
        /// </summary>
        /// <param name="epsgCode">The epsg code.</param>
        /// <returns></returns>
        public static string GetCoordSysFromEPSG(string epsgCode)
        {
            string command = string.Format("EPSGToCoordSysString$(\"{0}\")", epsgCode);

            return TeltaTroApplication.Eval(command);
        }

        /// <summary>
        /// Registers the WMS table with the given XML file and CoordSys
        /// </summary>
        /// <param name="xmlFilePath">The XML file path.</param>
        /// <param name="csys">The CSYS.</param>
        /// <param name="tabFilePath">The path to the .tab file to create.</param>
        public static void RegisterWMSTable(string xmlFilePath, string csys, string tabFilePath)
        {
            string command = string.Format("Register Table \"{0}\" Type \"{1}\" {2} into \"{3}\"",
                        xmlFilePath, "WMS", csys, tabFilePath);

            TeltaTroApplication.Do(command);
        }

        /// <summary>
        /// Registers the WFS table with the given XML file and CoordSys
        /// </summary>
        /// <param name="xmlFilePath">The XML file path.</param>
        /// <param name="csys">The CSYS.</param>
        /// <param name="strCharSet">The charset to use when opening table</param>
        /// <param name="tabFilePath">The path to the .tab file to create.</param>
        public static void RegisterWFSTable(string xmlFilePath, string csys, string strCharSet, string tabFilePath)
        {
            string command = string.Format("Register Table \"{0}\" Type \"{1}\" Charset \"{2}\" {3} Into \"{4}\"",
                                            xmlFilePath, "WFS", strCharSet, csys, tabFilePath);

            TeltaTroApplication.Do(command);
        }

        /// <summary>
        /// Sets the table metadata.
        /// </summary>
        /// <param name="tableName">Name of the table.</param>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public static void SetTableMetadata(string tableName, string key, string value)
        {
            // Null keys or values are ignored instead of producing a broken command.
            if (key == null || value == null) return;
            // Values longer than 239 characters are dropped silently instead of being sent to the
            // host.
            if (value.Length > 239) return;
            // Keys are normalised to start with one backslash and end without one, so "a\b\" and
            // "\a\b" become the same key "\a\b".
            if (key.EndsWith("\\"))
            {
                key = key.Substring(0, key.Length - 1);
            }
            if (!key.StartsWith("\\"))
            {
                key = "\\" + key;
            }
            // Quotes are doubled because MapBasic string literals escape a quote as two quotes;
            // the table name is not escaped and must be a valid table name.
            key = key.Replace("\"", "\"\"");
            value = value.Replace("\"", "\"\"");
            string command = string.Format("Metadata Table {0} SetKey \"{1}\" To \"{2}\"", tableName, key, value);
            TeltaTroApplication.Do(command);
        }

        /// <summary>
        /// Gets the EPSG code from a coordystem.
        /// </summary>
        /// <param name="coordSysClause">The coord sys clause.</param>
        /// <returns></returns>
        public static string GetEPSGFromCoordSys(string coordSysClause)
        {
            // The clause usually contains quoted unit names, so its quotes are doubled before it
            // is wrapped in a string literal.
            coordSysClause = coordSysClause.Replace("\"", "\"\"");
            string command = string.Format("CoordSysStringToEPSG(\"{0}\")", coordSysClause);

            return TeltaTroApplication.Eval(command);
        }

        /// <summary>
        /// Gets the Wkt Projection  from a coordystem.
        /// </summary>
        /// <param name="coordSysClause">The coord sys clause.</param>
        /// <returns></returns>
        public static string GetCoordSysStringToPRJ(string coordSysClause)
        {
            coordSysClause = coordSysClause.Replace("\"", "\"\"");
            string command = string.Format("CoordSysStringToPRJ$(\"{0}\")", coordSysClause);

            return TeltaTroApplication.Eval(command);
        }

        /// <summary>
        /// Registers the ESRI Shapefile with the given Shape file path and CoordSys
        /// </summary>
        /// <param name="FilePath">Esri Shape file path.</param>
        /// <param name="csys">The CSYS.</param>
        /// <param name="strCharSet">The charset to use when opening table</param>
        /// <param name="tabFilePath">The path to the .tab file to create.</param>
        public static void RegisterESRIShapeFile(string FilePath, string strCharSet, string csys, string tabFilePath)
        {
            // The persistent cache is turned off in the generated table.
            string command = string.Format("Register Table \"{0}\" TYPE SHAPEFILE Charset \"{1}\" {2} PersistentCache Off Into \"{3}\"",
                                            FilePath, strCharSet, csys, tabFilePath);

            TeltaTroApplication.Do(command);
        }

        /// <summary>
        /// Registers the raster image with the given raster image file path 
        /// </summary>
        /// <param name="rasterImagePath"></param>
        /// <param name="tabFilePath"></param>
        public static void RegisterRasterImage(string rasterImagePath, string tabFilePath)
        {
            string command = string.Format("Register Table \"{0}\" Type \"{1}\" Into \"{2}\"",
                    rasterImagePath, "RASTER", tabFilePath);
            TeltaTroApplication.Do(command);

        }

        /// <summary>
        /// Retrieves the path of the specified <paramref name="preference"/> value.
        /// </summary>
        /// <param name="preference">The preference path number.</param>
        public static string GetPreferencePath(int preference)
        {
            // Preference numbers are passed straight to the host; this class uses 0 as the archive
            // output folder and 12 as the WFS table folder.
            string command = string.Format("GetPreferencePath$({0})", preference);
            string path = TeltaTroApplication.Eval(command);

            // make sure the returned path ends with a backslash
            if (!path.EndsWith(@"\"))
            {
                // Callers build paths by appending a file name directly to this result, which is
                // why a trailing backslash is always present.
                return string.Format(@"{0}\", path);
            }

            return path;
        }
    }
}
