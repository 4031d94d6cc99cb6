using System;

using TeltaTro;


namespace LANVARIO.MelsaNex
{
    /*
     * This helper class holds parameters for the MapBasic TileServerLayer command.
     * Every attempt has been made to make this class as static as possible.  
     * Ideally the handlers would be able to figure out all the parameters themselves and construct
     * a fully populated MapBasicTileParams object.
     * 
     * @param _tableName       the name to use for the temporary table
     * @param _tileType        the naming convention of the tiles
     * @param _urlWithTokens   the url with placeholders that will be replaced by TeltaTro to find tiles
     * @param _startTileNum    the starting tile number of the layer/level
     * @param _maxLevel        the ending tile number of the layer/level
     * @param _height          the height, in pixels, of any given tile
     * @param _coordSys        the coordinate system of the tiles
     * 
     */
    public class MapBasicTileParams
    {
        #region Type Enums
        // The tile type
        public enum TileType : int
        {
            LevelRowColumn,   // (TeltaTro Layer/Level/ Row/Column [none gap intolerant]),
            QuadKey           // (Microsoft Bing modified Quadkey)
        }

        // The starting tile number
        public enum StartTileNum : int
        {
            Zero = 0,   // Indicates that the starting tile number is 0- plus more you have to divide by (2^x)
            One = 1     // Indicates that the starting tile number is 1 for all levels.
        }

        #endregion

        #region Required Parameters
        /// <summary>
        /// Required values are set only by the constructor. TableName, TileTypeValue, UrlWithTokens
        /// and StartTileNumber have no setters, so they are fixed once constructed. MaxLevel,
        /// Height and CoordSys can still be changed later.
        /// </summary>
        private string _tableName;
        private TileType _tileType;
        private string _urlWithTokens;
        private StartTileNum _startTileNum;
        private ushort _maxLevel;
        private ushort _height;
        private string _coordSys;
        #endregion

        #region Optional Parameters (Declaration)
        /// <summary>
        /// Optional values start as null, meaning "not supplied". Nullable ushort keeps an unset
        /// value distinct from an explicit zero.
        /// </summary>
        private String _filePath = null;
        private ushort? _minLevel = null;
        private ushort? _width = null;
        /// <summary>
        /// Timeouts are ushort, so any value above 65535 cannot be stored, whatever unit the
        /// command expects.
        /// </summary>
        private ushort? _readTimeout = null;
        private ushort? _requestTimeout = null;
        private String _attributionText = null;
        #endregion

        #region Constructor
        // Constructor
        public MapBasicTileParams(string tableName, TileType tileType, string urlWithTokens, StartTileNum startTileNum, ushort maxLevel,
            ushort height, string coordSys)
        {
            // Assign the required parameters
            _tableName = tableName;
            _tileType = tileType;
            _urlWithTokens = urlWithTokens;
            _startTileNum = startTileNum;
            _maxLevel = maxLevel;
            _height = height;
            _coordSys = coordSys;
        }
        #endregion


        #region Required Parameters (Accessors)
        // Required Parameters
        public string TableName
        {
            get { return _tableName; }
        }

        public TileType TileTypeValue
        {
            get { return _tileType; }
        }

        public string UrlWithTokens
        {
            get { return _urlWithTokens; }
        }

        public StartTileNum StartTileNumber
        {
            get { return _startTileNum; }
        }

        public ushort MaxLevel
        {
            get { return _maxLevel; }
            set { _maxLevel = value; }
        }

        public ushort Height
        {
            get { return _height; }
            set { _height = value; }
        }

        public string CoordSys
        {
            get { return _coordSys; }
            set { _coordSys = value; }
        }
        #endregion

        #region Optional Paramters (Accessors/Mutators)
        // Optional Parameters
        public string FilePath
        {
            get { return _filePath; }
            set { _filePath = value; }
        }

        public ushort? MinLevel
        {
            get { return _minLevel; }
            set { _minLevel = value; }
        }

        public ushort? Width
        {
            get { return _width; }
            set { _width = value; }
        }

        public ushort? ReadTimeout
        {
            get { return _readTimeout; }
            set { _readTimeout = value; }
        }

        public ushort? RequestTimeout
        {
            get { return _requestTimeout; }
            set { _requestTimeout = value; }
        }

        public String AttributionText
        {
            get { return _attributionText; }
            set { _attributionText = value; }
        }
        #endregion
    }
}
