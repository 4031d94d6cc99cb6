/*
 * Holds the catalog browser's saved settings, the pen and brush style used to draw bounding-box
 * overlays, and a handler that turns file-style distribution URLs into file launch entries. Pen
 * and Brush clamp every value assigned through their properties into fixed ranges, and
 * BBoxOverlayStyle groups one of each with a translucency value. CatalogBrowserOptions starts from
 * hard-coded defaults. LoadFromFile then overwrites those defaults from an XML file, writing that
 * file from the defaults first if it does not exist. WriteToFile writes the same tree back using
 * the same tag and attribute names. Load and write errors are only sent to debug output, so
 * LoadFromFile returns an options object even when reading fails.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using System.Management;

namespace LANVARIO.MelsaNex
{
    /// <summary>
    /// Defines the pen style.
    /// </summary>
    public class Pen
    {
        private int _width;
        private int _pattern;
        private int _red;
        private int _green;
        private int _blue;

        /// <summary>
        /// The defaults go through the clamping setters: width 2, pattern 2, and colour channels
        /// 255, 0, 0.
        /// </summary>
        public Pen()
        {
            //Set default
            Width = 2;
            Pattern = 2;
            Red = 255;
            Green = 0;
            Blue = 0;
        }
        /// <summary>
        /// Stored width is kept within 1..7, so 0 becomes 1 and 9 becomes 7; values loaded from the
        /// options file are corrected the same way.
        /// </summary>
        public int Width
        {
            set
            {
                if (value < 1)
                {
                    _width = 1;
                }
                else if (value > 7)
                {
                    _width = 7;
                }
                else
                {
                    _width = value;
                }
            }
            get
            {
                return _width;
            }
        }

        /// <summary>
        /// Stored pattern is kept within 1..118, so -3 becomes 1 and 200 becomes 118.
        /// </summary>
        public int Pattern
        {
            set
            {
                if (value < 1)
                {
                    _pattern = 1;
                }
                else if (value > 118)
                {
                    _pattern = 118;
                }
                else
                {
                    _pattern = value;
                }
            }
            get
            {
                return _pattern;
            }
        }

        /// <summary>
        /// Each colour channel is kept within 0..255, so 300 becomes 255 and -5 becomes 0.
        /// </summary>
        public int Red
        {
            set
            {
                if (value < 0)
                {
                    _red = 0;
                }
                else if (value > 255)
                {
                    _red = 255;
                }
                else
                {
                    _red = value;
                }
            }
            get
            {
                return _red;
            }
        }

        /// <summary>
        /// Same 0..255 clamp as Red.
        /// </summary>
        public int Green
        {
            set
            {
                if (value < 0)
                {
                    _green = 0;
                }
                else if (value > 255)
                {
                    _green = 255;
                }
                else
                {
                    _green = value;
                }
            }
            get
            {
                return _green;
            }
        }

        /// <summary>
        /// Same 0..255 clamp as Red.
        /// </summary>
        public int Blue
        {
            set
            {
                if (value < 0)
                {
                    _blue = 0;
                }
                else if (value > 255)
                {
                    _blue = 255;
                }
                else
                {
                    _blue = value;
                }
            }
            get
            {
                return _blue;
            }
        }
    }

    /// <summary>
    /// Defines the brush pattern.
    /// </summary>
    public class Brush
    {
        public int _pattern;
        public int _foregroundColor;
        public int _backgroundColor;

        /// <summary>
        /// The background default of -1 is the lowest value the BackgroundColor setter accepts.
        /// </summary>
        public Brush()
        {
            //Set default
            Pattern = 2;
            ForegroundColor = 0;
            BackgroundColor = -1;
        }
        /// <summary>
        /// Values below 1 become 1, values 9 through 11 become 8, and values above 175 become 175;
        /// for example 10 becomes 8, 12 stays 12 and 200 becomes 175.
        /// </summary>
        public int Pattern
        {
            set
            {
                if (value < 1)
                {
                    _pattern = 1;
                }
                else if (value > 8 && value < 12)
                {
                    _pattern = 8;
                }
                else if (value > 175)
                {
                    _pattern = 175;
                }
                else
                {
                    _pattern = value;
                }
            }
            get
            {
                return _pattern;
            }
        }

        /// <summary>
        /// Kept within 0..16777215, which is 0xFFFFFF, the largest value that fits in 24 bits; for
        /// example 20000000 becomes 16777215.
        /// </summary>
        public int ForegroundColor
        {
            set
            {
                if (value < 0)
                {
                    _foregroundColor = 0;
                }
                else if (value > 16777215)
                {
                    _foregroundColor = 16777215;
                }
                else
                {
                    _foregroundColor = value;
                }
            }
            get
            {
                return _foregroundColor;
            }
        }

        /// <summary>
        /// Same upper limit as ForegroundColor, but the lower limit is -1 rather than 0, so -5
        /// becomes -1.
        /// </summary>
        public int BackgroundColor
        {
            set
            {
                if (value < -1)
                {
                    _backgroundColor = -1;
                }
                else if (value > 16777215)
                {
                    _backgroundColor = 16777215;
                }
                else
                {
                    _backgroundColor = value;
                }
            }

            get
            {
                return _backgroundColor;
            }
        }
    }
    /// <summary>
    /// Defines the layer overlap region style.
    /// </summary>
    public class BBoxOverlayStyle
    {
        private int _layerTranslucency;
        private Pen _pen;
        private Brush _brush;
        /// <summary>
        /// Each instance gets its own Pen and Brush with their defaults, so changing one style
        /// never affects another.
        /// </summary>
        public BBoxOverlayStyle()
        {
            //Set Default
            Pen = new Pen();
            Brush = new Brush();
            LayerTranslucency = 168;
        }
        /// <summary>
        /// Unlike the Pen and Brush values, translucency is stored without any range check.
        /// </summary>
        public int LayerTranslucency
        {
            set
            {
                _layerTranslucency = value;
            }
            get
            {
                return _layerTranslucency;
            }
        }

        /// <summary>
        /// LoadFromFile and WriteToFile read through this property without a null check, so it must
        /// hold an instance for them to complete.
        /// </summary>
        public Pen Pen
        {
            set
            {
                _pen = value;
            }
            get
            {
                return _pen;
            }
        }

        public Brush Brush
        {
            set
            {
                _brush = value;
            }
            get
            {
                return _brush;
            }
        }



    }

    /// <summary>
    /// CatalogBrowserOptions is used to save catalog browser 
    /// status, program options. 
    /// </summary>
    public class CatalogBrowserOptions
    {
        /// <summary>
        /// These names define the XML file format, and LoadFromFile and WriteToFile must agree on
        /// them. Renaming one means values already saved under the old name stop loading.
        /// </summary>
        private const string CATALOGBROWSEROPTIONS_TAG = "CatalogBrowserOptions";
        private const string PAGESIZE_ATTR = "PageSize";
        private const string GETRECORDSTIMEOUT_ATTR = "GetRecordsTimeout";
        private const string GETCAPABILITIESTIMEOUT_ATTR = "GetCapabilitiesTimeout";
        private const string AUTHENTICATIONTIMEOUT_ATTR = "AuthenticationTimeout";
        private const string SHOWLAYERCONTROLMENUOPTIONS_ATTR = "ShowLayerControlMenuOptions";
        private const string SHOWTABLELISTMENUOPTIONS_ATTR = "ShowTableListMenuOptions";

        private const string DEFAULTVIEW_ATTR = "DefaultView";
        private const string SEARCHPANELWIDTH_ATTR = "SearchPanelWidth";

        private const string BBOXOVERLAYSTYLE_TAG = "BBoxOverlayStyle";
        private const string LAYER_TRANSLUCENCY_ATTR = "LayerTranslucency";

        private const string PEN_TAG = "Pen";
        /// <summary>
        /// Width is shared by the Pen element and the RecordDetailWindow element, and Pattern is
        /// shared by Pen and Brush; each is read from whichever element is currently being parsed.
        /// </summary>
        private const string WIDTH_ATTR = "Width";
        private const string PATTERN_ATTR = "Pattern";
        private const string RED_ATTR = "Red";
        private const string GREEN_ATTR = "Green";
        private const string BLUE_ATTR = "Blue";

        private const string BRUSH_TAG = "Brush";
        private const string FOREGROUNDCOLOR_ATTR = "ForegroundColor";
        private const string BACKGROUNDCOLOR_ATTR = "BackgroundColor";

        private const string DOCWINDOWSTATE_TAG = "DocWindowState";
        private const string FLOATING_ATTR = "Floating";
        private const string VISIBLE_ATTR = "Visible";

        /// <summary>
        /// FloatState is written only as a wrapper around RECT; loading finds RECT by tag name and
        /// never reads FloatState itself.
        /// </summary>
        private const string FLOATSTATE_TAG = "FloatState";
        private const string RECT_TAG = "RECT";
        /// <summary>
        /// Left and Top are also reused as attribute names on the RecordDetailWindow element.
        /// </summary>
        private const string LEFT_ATTR = "Left";
        private const string TOP_ATTR = "Top";
        private const string RIGHT_ATTR = "Right";
        private const string BOTTOM_ATTR = "Bottom";
        private const string HEIGHT_ATTR = "Height";

        private const string DOCKSTATE_TAG = "DockState";
        private const string CX_ATTR = "CX";
        private const string CY_ATTR = "CY";
        private const string PINNED_ATTR = "Pinned";
        private const string DOCKPOSITION_ATTR = "DockPosition";

        private const string RECORDDETAILWINDOW_TAG = "RecordDetailWindow";

        private DockWindowState _docWindowState;
        private int _pageSize;
        private double _searchPanelWidth;
        private LANVARIO.Ogc.Csw.ElementSetType _defaultView;
        private BBoxOverlayStyle _bboxOverlayStyle;
        private int _authenticationTimeout;
        private int _getCapabilitiesTimeout;
        private int _getRecordsTimeout;
        private bool _showLayerControlMenuOptions;
        private bool _showTableListMenuOptions;
        private Rectangle _recordDetailWindowPosition;

        /// <summary>
        /// These defaults are what CreateDefaultOptionFile writes for a missing file. They are also
        /// what LoadFromFile returns for any value it does not reach before an error.
        /// </summary>
        public CatalogBrowserOptions()
        {
            DockWindowState docWindowState = new DockWindowState();
            docWindowState.Floating = true;
            docWindowState.Visible = true;
            docWindowState.FloatState = new LANVARIO.MelsaNex.FloatState();
            docWindowState.FloatState.Rect = new RECT(100, 200, 1000, 750);
            docWindowState.DockState = new LANVARIO.MelsaNex.DockState();
            docWindowState.DockState.CX = 500;
            docWindowState.DockState.CY = 450;
            docWindowState.DockState.Pinned = false;
            docWindowState.DockState.Position = TeltaTro.MelsaNex.Interop.DockPosition.Left;

            //Set default
            BBoxOverlayStyle = new BBoxOverlayStyle();
            DockWindowState = docWindowState;
            PageSize = 25;
            SearchPanelWidth = 200;
            DefaultView = LANVARIO.Ogc.Csw.ElementSetType.Standard;
            AuthenticationTimeout = 30000;
            GetCapabilitiesTimeout = 30000;
            GetRecordsTimeout = 60000;
            ShowLayerControlMenuOptions = true;
            ShowTableListMenuOptions = true;
            // This all -1 rectangle is kept when the file has no RecordDetailWindow element or its
            // attributes fail to parse.
            RecordDetailWindowPosition = new Rectangle(-1, -1, -1, -1);

        }

        public DockWindowState DockWindowState
        {
            set
            {
                _docWindowState = value;
            }
            get
            {
                return _docWindowState;
            }
        }

        public int PageSize
        {
            set
            {
                _pageSize = value;
            }
            get
            {
                return _pageSize;
            }
        }

        public double SearchPanelWidth
        {
            set
            {
                _searchPanelWidth = value;
            }
            get
            {
                return _searchPanelWidth;
            }
        }

        public LANVARIO.Ogc.Csw.ElementSetType DefaultView
        {
            set
            {
                _defaultView = value;
            }
            get
            {
                return _defaultView;
            }
        }

        public BBoxOverlayStyle BBoxOverlayStyle
        {
            set
            {
                _bboxOverlayStyle = value;
            }
            get
            {
                return _bboxOverlayStyle;
            }
        }

        public int AuthenticationTimeout
        {
            set
            {
                _authenticationTimeout = value;
            }
            get
            {
                return _authenticationTimeout;
            }
        }

        public int GetCapabilitiesTimeout
        {
            set
            {
                _getCapabilitiesTimeout = value;
            }
            get
            {
                return _getCapabilitiesTimeout;
            }
        }

        public int GetRecordsTimeout
        {
            set
            {
                _getRecordsTimeout = value;
            }
            get
            {
                return _getRecordsTimeout;
            }
        }

        public bool ShowLayerControlMenuOptions
        {
            set
            {
                _showLayerControlMenuOptions = value;
            }
            get
            {
                return _showLayerControlMenuOptions;
            }
        }

        public bool ShowTableListMenuOptions
        {
            set
            {
                _showTableListMenuOptions = value;
            }
            get
            {
                return _showTableListMenuOptions;
            }
        }

        /// <summary>
        /// Matching is exact and case-sensitive against the enum names. Anything else falls back to
        /// Standard, so "Brief" gives Brief but "brief" or an empty string gives Standard. A null
        /// argument throws on the Equals call.
        /// </summary>
        public void SetDefaultView(string defaultView)
        {
            if (defaultView.Equals(LANVARIO.Ogc.Csw.ElementSetType.Full.ToString()))
            {
                DefaultView = LANVARIO.Ogc.Csw.ElementSetType.Full;
            }
            else if (defaultView.Equals(LANVARIO.Ogc.Csw.ElementSetType.Standard.ToString()))
            {
                DefaultView = LANVARIO.Ogc.Csw.ElementSetType.Standard;
            }
            else if (defaultView.Equals(LANVARIO.Ogc.Csw.ElementSetType.Brief.ToString()))
            {
                DefaultView = LANVARIO.Ogc.Csw.ElementSetType.Brief;
            }
            else
            {
                DefaultView = LANVARIO.Ogc.Csw.ElementSetType.Standard;
            }
        }

        public Rectangle RecordDetailWindowPosition
        {
            get
            {
                return _recordDetailWindowPosition;
            }
            set
            {
                _recordDetailWindowPosition = value;
            }
        }
        /// <summary>
        /// Retrieve catalog browser options from xml file. 
        /// If the file doesn't exist, default values will be used instead
        /// and the file will be also created.
        /// </summary>
        /// <param name="file">Full path name of the file storing the options.</param>
        /// <returns></returns>
        public static CatalogBrowserOptions LoadFromFile(string file)
        {
            // Starting from a default instance means any value not reached because of an earlier
            // parse error keeps its default.
            CatalogBrowserOptions options = new CatalogBrowserOptions();
            XmlDocument docOptions = new XmlDocument();
            try
            {
                // The missing file is first written from this fresh object's defaults, so the Load
                // below reads back those same defaults. If that write fails, Load throws and the
                // outer catch returns the defaults.
                if (!File.Exists(file))
                {
                    options.CreateDefaultOptionFile(file);

                }
                docOptions.Load(file);
                // The root element's name is not checked; only its attributes are read.
                XmlElement attributeRoot = docOptions.DocumentElement;

                // A missing attribute gives null here, and reading its Value throws. A non-numeric
                // value makes Convert.ToInt32 throw. Either way loading stops there, and
                // everything after keeps its default.
                XmlAttribute attribute = attributeRoot.Attributes[PAGESIZE_ATTR];
                options.PageSize = Convert.ToInt32(attribute.Value);

                attribute = attributeRoot.Attributes[GETRECORDSTIMEOUT_ATTR];
                options.GetRecordsTimeout = Convert.ToInt32(attribute.Value);


                attribute = attributeRoot.Attributes[GETCAPABILITIESTIMEOUT_ATTR];
                options.GetCapabilitiesTimeout = Convert.ToInt32(attribute.Value);


                attribute = attributeRoot.Attributes[AUTHENTICATIONTIMEOUT_ATTR];
                options.AuthenticationTimeout = Convert.ToInt32(attribute.Value);


                attribute = attributeRoot.Attributes[DEFAULTVIEW_ATTR];

                options.SetDefaultView(attribute.Value);


                attribute = attributeRoot.Attributes[SEARCHPANELWIDTH_ATTR];

                // Both this parse and the writer's ToString use the current culture. A width such
                // as 200.5 written under a culture that uses a comma as the decimal separator may
                // therefore fail to parse under another culture.
                options.SearchPanelWidth = Convert.ToDouble(attribute.Value);

                attribute = attributeRoot.Attributes[SHOWLAYERCONTROLMENUOPTIONS_ATTR];
                // Convert.ToBoolean ignores case, so both the "True" written for these root
                // attributes and the lowercase "true" written for Floating, Visible and Pinned
                // load correctly.
                options.ShowLayerControlMenuOptions = Convert.ToBoolean(attribute.Value);

                attribute = attributeRoot.Attributes[SHOWTABLELISTMENUOPTIONS_ATTR];
                options.ShowTableListMenuOptions = Convert.ToBoolean(attribute.Value);


                //BBoxOverlayStyle
                XmlNodeList oList = docOptions.GetElementsByTagName(BBOXOVERLAYSTYLE_TAG);
                XmlNode oBBoxOverlayStyle = oList[0];
                attribute = oBBoxOverlayStyle.Attributes[LAYER_TRANSLUCENCY_ATTR];
                // Translucency is taken as is, while the Pen and Brush values below pass through
                // their clamping setters; for example Width="12" loads as 7.
                options.BBoxOverlayStyle.LayerTranslucency = Convert.ToInt32(attribute.Value);

                //Pen
                oList = docOptions.GetElementsByTagName(PEN_TAG);
                XmlNode oPen = oList[0];
                attribute = oPen.Attributes[WIDTH_ATTR];
                options.BBoxOverlayStyle.Pen.Width = Convert.ToInt32(attribute.Value);
                attribute = oPen.Attributes[PATTERN_ATTR];
                options.BBoxOverlayStyle.Pen.Pattern = Convert.ToInt32(attribute.Value);
                attribute = oPen.Attributes[RED_ATTR];
                options.BBoxOverlayStyle.Pen.Red = Convert.ToInt32(attribute.Value);
                attribute = oPen.Attributes[GREEN_ATTR];
                options.BBoxOverlayStyle.Pen.Green = Convert.ToInt32(attribute.Value);
                attribute = oPen.Attributes[BLUE_ATTR];
                options.BBoxOverlayStyle.Pen.Blue = Convert.ToInt32(attribute.Value);

                //Brush
                oList = docOptions.GetElementsByTagName(BRUSH_TAG);
                XmlNode oBrush = oList[0];
                // Pattern is read from the Brush element here, not the Pen element, even though
                // both use the same attribute name.
                attribute = oBrush.Attributes[PATTERN_ATTR];
                options.BBoxOverlayStyle.Brush.Pattern = Convert.ToInt32(attribute.Value);
                attribute = oBrush.Attributes[FOREGROUNDCOLOR_ATTR];
                options.BBoxOverlayStyle.Brush.ForegroundColor = Convert.ToInt32(attribute.Value);
                attribute = oBrush.Attributes[BACKGROUNDCOLOR_ATTR];
                options.BBoxOverlayStyle.Brush.BackgroundColor = Convert.ToInt32(attribute.Value);

                //DockWindowState
                oList = docOptions.GetElementsByTagName(DOCWINDOWSTATE_TAG);
                XmlNode oDocWindowState = oList[0];
                attribute = oDocWindowState.Attributes[FLOATING_ATTR];
                options.DockWindowState.Floating = Convert.ToBoolean(attribute.Value);
                attribute = oDocWindowState.Attributes[VISIBLE_ATTR];
                options.DockWindowState.Visible = Convert.ToBoolean(attribute.Value);

                //DockWindowState.FloatState
                oList = docOptions.GetElementsByTagName(RECT_TAG);
                XmlNode oRect = oList[0];
                attribute = oRect.Attributes[LEFT_ATTR];
                options.DockWindowState.FloatState.Rect.Left = Convert.ToInt32(attribute.Value);
                attribute = oRect.Attributes[TOP_ATTR];
                options.DockWindowState.FloatState.Rect.Top = Convert.ToInt32(attribute.Value);
                attribute = oRect.Attributes[RIGHT_ATTR];
                options.DockWindowState.FloatState.Rect.Right = Convert.ToInt32(attribute.Value);
                attribute = oRect.Attributes[BOTTOM_ATTR];
                options.DockWindowState.FloatState.Rect.Bottom = Convert.ToInt32(attribute.Value);

                //DockState
                oList = docOptions.GetElementsByTagName(DOCKSTATE_TAG);
                XmlNode oDockState = oList[0];
                attribute = oDockState.Attributes[CX_ATTR];
                options.DockWindowState.DockState.CX = Convert.ToInt32(attribute.Value);
                attribute = oDockState.Attributes[CY_ATTR];
                options.DockWindowState.DockState.CY = Convert.ToInt32(attribute.Value);
                attribute = oDockState.Attributes[PINNED_ATTR];
                options.DockWindowState.DockState.Pinned = Convert.ToBoolean(attribute.Value);
                attribute = oDockState.Attributes[DOCKPOSITION_ATTR];
                options.DockWindowState.DockState.SetDockPosition(attribute.Value);
                // The record detail window is optional: an absent element is skipped by the null
                // check, and any parse failure is swallowed by this inner catch. The rectangle is
                // built only after all four attributes convert, so one bad attribute leaves the
                // whole default in place.
                try
                {
                    oList = docOptions.GetElementsByTagName(RECORDDETAILWINDOW_TAG);
                    XmlNode oRecordDetailWindow = oList[0];
                    if (oRecordDetailWindow != null)
                    {
                        XmlAttribute oTop = oRecordDetailWindow.Attributes[TOP_ATTR];
                        XmlAttribute oLeft = oRecordDetailWindow.Attributes[LEFT_ATTR];
                        XmlAttribute oWidth = oRecordDetailWindow.Attributes[WIDTH_ATTR];
                        XmlAttribute oHeight = oRecordDetailWindow.Attributes[HEIGHT_ATTR];

                        // The Rectangle constructor takes x, y, width and height, so Top=50
                        // Left=20 Width=400 Height=300 gives Rectangle(20, 50, 400, 300).
                        options.RecordDetailWindowPosition = new Rectangle(Convert.ToInt32(oLeft.Value), Convert.ToInt32(oTop.Value),
                            Convert.ToInt32(oWidth.Value), Convert.ToInt32(oHeight.Value));
                    }
                }
                catch
                {
                }
            }
            catch (Exception e)
            {
                // Any other failure is only logged; the caller still gets the options read up to
                // that point.
                Debug.WriteLine(e.ToString());
            }
            return options;
        }

        private void CreateDefaultOptionFile(string file)
        {
            try
            {
                // File.Create creates or truncates the file, and the writer writes the object's
                // current, default state into it.
                FileStream fs = File.Create(file);
                XmlTextWriter xw = new XmlTextWriter(fs, Encoding.UTF8);

                WriteToFile(xw);

                // WriteToFile catches its own exceptions, so this Close still runs after a failed
                // write.
                fs.Close();
            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }


        }

        /// <summary>
        /// The output is one root element carrying the scalar settings, with these children in
        /// order: BBoxOverlayStyle (holding Pen and Brush), DocWindowState (holding FloatState/RECT
        /// and DockState), and RecordDetailWindow. Every start element must be matched by an end
        /// element in this order.
        /// </summary>
        private void WriteToFile(XmlTextWriter xw)
        {
            try
            {

                xw.Formatting = Formatting.Indented;
                xw.WriteStartDocument();
                // All root attributes must be written before the first child element starts,
                // because an XML writer cannot add attributes to an element once its content has
                // begun.
                xw.WriteStartElement(CATALOGBROWSEROPTIONS_TAG);
                xw.WriteAttributeString(PAGESIZE_ATTR, this.PageSize.ToString());
                xw.WriteAttributeString(GETRECORDSTIMEOUT_ATTR, this.GetRecordsTimeout.ToString());
                xw.WriteAttributeString(GETCAPABILITIESTIMEOUT_ATTR, this.GetCapabilitiesTimeout.ToString());
                xw.WriteAttributeString(AUTHENTICATIONTIMEOUT_ATTR, this.AuthenticationTimeout.ToString());
                // bool.ToString produces "True" or "False"; LoadFromFile accepts this because
                // Convert.ToBoolean ignores case.
                xw.WriteAttributeString(SHOWLAYERCONTROLMENUOPTIONS_ATTR, this.ShowLayerControlMenuOptions.ToString());
                xw.WriteAttributeString(SHOWTABLELISTMENUOPTIONS_ATTR, this.ShowTableListMenuOptions.ToString());



                xw.WriteAttributeString(DEFAULTVIEW_ATTR, this.DefaultView.ToString());
                // Formatted with the current culture, the same culture LoadFromFile parses it
                // with.
                xw.WriteAttributeString(SEARCHPANELWIDTH_ATTR, this.SearchPanelWidth.ToString());

                xw.WriteStartElement(BBOXOVERLAYSTYLE_TAG);
                xw.WriteAttributeString(LAYER_TRANSLUCENCY_ATTR, this.BBoxOverlayStyle.LayerTranslucency.ToString());

                xw.WriteStartElement(PEN_TAG);
                xw.WriteAttributeString(WIDTH_ATTR, this.BBoxOverlayStyle.Pen.Width.ToString());
                xw.WriteAttributeString(PATTERN_ATTR, this.BBoxOverlayStyle.Pen.Pattern.ToString());
                xw.WriteAttributeString(RED_ATTR, this.BBoxOverlayStyle.Pen.Red.ToString());
                xw.WriteAttributeString(GREEN_ATTR, this.BBoxOverlayStyle.Pen.Green.ToString());
                xw.WriteAttributeString(BLUE_ATTR, this.BBoxOverlayStyle.Pen.Blue.ToString());
                xw.WriteEndElement();

                xw.WriteStartElement(BRUSH_TAG);
                xw.WriteAttributeString(PATTERN_ATTR, this.BBoxOverlayStyle.Brush.Pattern.ToString());
                xw.WriteAttributeString(FOREGROUNDCOLOR_ATTR, this.BBoxOverlayStyle.Brush.ForegroundColor.ToString());
                xw.WriteAttributeString(BACKGROUNDCOLOR_ATTR, this.BBoxOverlayStyle.Brush.BackgroundColor.ToString());
                xw.WriteEndElement();

                // Closes BBoxOverlayStyle, so DocWindowState becomes a sibling under the root.
                xw.WriteEndElement();

                xw.WriteStartElement(DOCWINDOWSTATE_TAG);
                // These flags are lowercased, unlike the root's boolean attributes; both forms
                // load.
                xw.WriteAttributeString(FLOATING_ATTR, this.DockWindowState.Floating.ToString().ToLower());
                xw.WriteAttributeString(VISIBLE_ATTR, this.DockWindowState.Visible.ToString().ToLower());

                xw.WriteStartElement(FLOATSTATE_TAG);
                xw.WriteStartElement(RECT_TAG);
                xw.WriteAttributeString(LEFT_ATTR, this.DockWindowState.FloatState.Rect.Left.ToString());
                xw.WriteAttributeString(TOP_ATTR, this.DockWindowState.FloatState.Rect.Top.ToString());
                xw.WriteAttributeString(RIGHT_ATTR, this.DockWindowState.FloatState.Rect.Right.ToString());
                xw.WriteAttributeString(BOTTOM_ATTR, this.DockWindowState.FloatState.Rect.Bottom.ToString());
                xw.WriteEndElement();
                // The first end closes RECT and the second closes FloatState, leaving DockState
                // inside DocWindowState.
                xw.WriteEndElement();

                xw.WriteStartElement(DOCKSTATE_TAG);
                xw.WriteAttributeString(CX_ATTR, this.DockWindowState.DockState.CX.ToString());
                xw.WriteAttributeString(CY_ATTR, this.DockWindowState.DockState.CY.ToString());
                xw.WriteAttributeString(PINNED_ATTR, this.DockWindowState.DockState.Pinned.ToString().ToLower());
                xw.WriteAttributeString(DOCKPOSITION_ATTR, this.DockWindowState.DockState.Position.ToString());
                xw.WriteEndElement();

                // Closes DocWindowState, so RecordDetailWindow sits directly under the root.
                xw.WriteEndElement();

                xw.WriteStartElement(RECORDDETAILWINDOW_TAG);
                // Top is written before Left; order does not matter on load, because attributes
                // are read by name.
                xw.WriteAttributeString(TOP_ATTR, this.RecordDetailWindowPosition.Top.ToString());
                xw.WriteAttributeString(LEFT_ATTR, this.RecordDetailWindowPosition.Left.ToString());
                xw.WriteAttributeString(WIDTH_ATTR, this.RecordDetailWindowPosition.Width.ToString());
                xw.WriteAttributeString(HEIGHT_ATTR, this.RecordDetailWindowPosition.Height.ToString());

                xw.WriteEndElement();

                xw.WriteEndElement();

                xw.Flush();
                // Closing the writer also closes the underlying file, so LoadFromFile can open it
                // right after CreateDefaultOptionFile.
                xw.Close();
            }
            catch (Exception e)
            {
                // Write failures reach only the debug output; the caller receives no indication.
                Debug.WriteLine(e.ToString());
            }
        }
        /// <summary>
        /// Write the options to xml file. If the file doesn't exist, it will be 
        /// created automatically.
        /// </summary>
        /// <param name="file">Full path name of the file saving the options.</param>
        public void WriteToFile(string file)
        {
            try
            {
                // This XmlTextWriter constructor creates or overwrites the file, and the private
                // overload flushes and closes it.
                XmlTextWriter xw = new XmlTextWriter(file, Encoding.UTF8);

                WriteToFile(xw);


            }
            catch (Exception e)
            {
                Debug.WriteLine(e.ToString());
            }
        }

        /// <summary>
        /// Get the object containing timeout settings of the catalog client
        /// </summary>
        public LANVARIO.Ogc.Csw.Client.OperationTimeouts TimeoutConfigurationData
        {
            // A new OperationTimeouts is built on every read. It takes the authentication,
            // get-capabilities and get-records values in that order, so later changes to these
            // properties only show up in objects built afterwards.
            get
            {
                return new LANVARIO.Ogc.Csw.Client.OperationTimeouts(this.AuthenticationTimeout,
                    this.GetCapabilitiesTimeout, this.GetRecordsTimeout);
            }
        }
    }

    /// <summary>
    /// Handler of DistributionInfo as File
    /// </summary>
    public class FileDistributionInfoHandler : IDistributionInfoHandler
    {
        /// <summary>
        /// Return if the handler is able to handle distribution info as File
        /// </summary>
        /// <param name="info">Distribution Info</param>
        /// <returns>Boolean value indicating whether the info can be handled</returns>
        public bool CanHandle(SchemaProviderDefinitions.IDistributionInfo info)
        {
            // Accepts rooted paths such as C:\data\roads.tab, "file:" URIs in any letter case, and
            // paths starting with two backslashes.
            bool isAbsolutePath = Path.IsPathRooted(info.Url);

            return isAbsolutePath || info.Url.StartsWith("file:",StringComparison.InvariantCultureIgnoreCase)
                || info.Url.StartsWith(@"\\", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// handle file distribution info
        /// </summary>
        /// <param name="info">Distribution info</param>
        /// <returns>List of file launch information</returns>
        public List<FileLaunchInfo> Handle(SchemaProviderDefinitions.IDistributionInfo info)
        {

            String path = info.Url;

            if (path.StartsWith("file:", StringComparison.InvariantCultureIgnoreCase))
            {
                path = new Uri(path).LocalPath;
            }

            // Forward slashes are turned into backslashes, so "C:/data/a.tab" becomes
            // "C:\data\a.tab".
            path = path.Replace("/", "\\");

            List<FileLaunchInfo> result = new List<FileLaunchInfo>();

            // The result always has exactly one entry; creating the FileInfo does not check that
            // the file exists.
            result.Add(new FileLaunchInfo(new FileInfo(path)));
            return result;
        }

        /// <summary>
        /// Nothing is held between calls, so there is nothing to release.
        /// </summary>
        public void Cleanup()
        {
        }
    }
}
