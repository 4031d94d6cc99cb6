/*
 * Options window that edits a CatalogBrowserOptions object: Window_Loaded copies timeouts, menu
 * flags and bounding-box overlay style into fields and controls, then sets DataContext so bindings
 * read them; btnOK_Click validates the logical tree, converts the values back and writes them into
 * the options object. Timeouts are shown in seconds but stored in milliseconds, colours are packed
 * as 0xRRGGBB integers, and a background colour of -1 means no background fill. Nothing is written
 * back unless OK passes validation, and the caller reads DialogResult.
 */
using System;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;
using System.Windows.Controls.Primitives;

using System.Windows.Forms;


using TeltaTro;

using CatalogServicesUI;



namespace LANVARIO.MelsaNex
{
    public partial class OptionsDialog : Window
    {
        #region Class Members

        /// <summary>
        /// Plain fields behind bound properties without change notification, so bindings see them
        /// only as of when DataContext is assigned.
        /// </summary>
        private bool _showLayerMenu;
        private bool _showTableListMenu;
        private int _authenticationTimeout;
        private int _getCapabilitiesTimeout;
        private int _requestTimeout;

        private int _borderWidth;
        private Color _borderColor;
        private int _borderStyle;
        private int _fillPattern;
        private Color _fillForeColor;
        private Color _fillBackgroundColor;
        private bool _fillUseBackgroundColor;

        /// <summary>
        /// Supplied by the constructor; read on load and modified in place only when OK succeeds.
        /// </summary>
        private CatalogBrowserOptions _options = null;

        #endregion

        #region Bindings

        public bool ShowLayerMenu
        {
            get
            {
                return _showLayerMenu;
            }
            set
            {
                _showLayerMenu = value;
            }
        }

        public bool ShowTableListMenu
        {
            get
            {
                return _showTableListMenu;
            }
            set
            {
                _showTableListMenu = value;
            }
        }

        public int AuthenticationTimeout
        {
            get
            {
                return _authenticationTimeout;
            }
            set
            {
                _authenticationTimeout = value;
            }
        }

        public int GetCapabilitiesTimeout
        {
            get
            {
                return _getCapabilitiesTimeout;
            }
            set
            {
                _getCapabilitiesTimeout = value;
            }
        }

        public int RequestTimeout
        {
            get
            {
                return _requestTimeout;
            }
            set
            {
                _requestTimeout = value;
            }
        }

        #endregion

        #region Bindings

        public int BorderWidth
        {
            get { return _borderWidth; }
            set { _borderWidth = value; }
        }
        public Color BorderColor
        {
            get { return _borderColor; }
            set { _borderColor = value; }
        }
        public int BorderStyle
        {
            get { return _borderStyle; }
            set { _borderStyle = value; }
        }
        public int FillPattern
        {
            get { return _fillPattern; }
            set { _fillPattern = value; }
        }
        public Color FillForeColor
        {
            get { return _fillForeColor; }
            set { _fillForeColor = value; }
        }
        public Color FillBackgroundColor
        {
            get { return _fillBackgroundColor; }
            set { _fillBackgroundColor = value; }
        }
        public bool FillUseBackgroundColor
        {
            get { return _fillUseBackgroundColor; }
            set { _fillUseBackgroundColor = value; }
        }

        #endregion

        #region Methods

        public OptionsDialog(CatalogBrowserOptions options)
        {
            _options = options;
            InitializeComponent();
        }

        #endregion

        #region Event Handlers

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
			Background = SystemColors.WindowBrush;	

            // Integer division turns milliseconds into whole seconds, dropping any remainder (1500
            // ms becomes 1), and negative values are clamped to 0.
            _authenticationTimeout = Math.Max(0, _options.AuthenticationTimeout / 1000);
            _getCapabilitiesTimeout = Math.Max(0, _options.GetCapabilitiesTimeout / 1000);
            _requestTimeout = Math.Max(0, _options.GetRecordsTimeout / 1000);
            _showLayerMenu = _options.ShowLayerControlMenuOptions;
            _showTableListMenu = _options.ShowTableListMenuOptions;

            // Maps stored translucency 0..255 onto the slider as 100..0, e.g. 51 gives
            // (255-51)/255*100 = 80.
            sliderTranslucency.Value = (255.0 - _options.BBoxOverlayStyle.LayerTranslucency) / 255.0 * 100.0;
            BorderColor = Color.FromRgb((byte)_options.BBoxOverlayStyle.Pen.Red, (byte)_options.BBoxOverlayStyle.Pen.Green,
                (byte)_options.BBoxOverlayStyle.Pen.Blue);
            BorderStyle = _options.BBoxOverlayStyle.Pen.Pattern;
            BorderWidth = _options.BBoxOverlayStyle.Pen.Width;
            FillPattern = _options.BBoxOverlayStyle.Brush.Pattern;
            // Unpacks the 0xRRGGBB integer into bytes, e.g. 0x123456 gives R 0x12, G 0x34, B 0x56.
            FillForeColor = Color.FromRgb((byte)((_options.BBoxOverlayStyle.Brush.ForegroundColor >> 16) & 0xFF),
                (byte)((_options.BBoxOverlayStyle.Brush.ForegroundColor >> 8) & 0xFF), (byte)(_options.BBoxOverlayStyle.Brush.ForegroundColor & 0xFF));
            // -1 marks no background colour; unpacking it below gives all three bytes 0xFF, but
            // the picker then shows Transparent instead.
            FillUseBackgroundColor = (_options.BBoxOverlayStyle.Brush.BackgroundColor == -1) ? false : true;
            FillBackgroundColor = Color.FromRgb((byte)((_options.BBoxOverlayStyle.Brush.BackgroundColor >> 16) & 0xFF),
                (byte)((_options.BBoxOverlayStyle.Brush.BackgroundColor >> 8) & 0xFF), (byte)(_options.BBoxOverlayStyle.Brush.BackgroundColor & 0xFF));

            comboBoxBorderWidth.Items.Clear();
            // Offers widths 0 through 7; SelectedItem is set to the boxed int, so it matches an
            // item only when the stored width is in that range.
            for (int i = 0; i <= 7; i++)
            {
                comboBoxBorderWidth.Items.Add(i);
            }
            comboBoxBorderWidth.SelectedItem = BorderWidth;
            colorPickerBorder.SelectedColor = BorderColor;
            colorPickerFillForeground.SelectedColor = FillForeColor;
            checkBoxUseBackground.IsChecked = FillUseBackgroundColor;
            if (FillUseBackgroundColor)
            {
                colorPickerFillBackground.SelectedColor = FillBackgroundColor;
                colorPickerFillBackground.IsEnabled = true;
            }
            else
            {
                colorPickerFillBackground.SelectedColor = Colors.Transparent;
                colorPickerFillBackground.IsEnabled = false;
            }

            // Set last so bindings pick up the values assigned above; the properties raise no
            // change events, so assigning DataContext earlier would show stale values.
            DataContext = this;		
        }

        /// <summary>
        /// Runs for every dependency property change on the window and enables the submit button
        /// only when no element in the logical tree has a validation error; the null and
        /// IsInitialized checks cover calls made before InitializeComponent finishes.
        /// </summary>
        protected override void OnPropertyChanged(DependencyPropertyChangedEventArgs e)
        {
            base.OnPropertyChanged(e);
            if (buttonSubmit != null && buttonSubmit.IsInitialized)
            {
                buttonSubmit.IsEnabled = IsValid(this, false);
            }
        }

        private void btnOK_Click(object sender, RoutedEventArgs e)
        {
            // Passing true moves keyboard focus to the first invalid element and leaves the dialog
            // open.
            if (!IsValid(this, true))
            {
                return;
            }
            // Seconds back to milliseconds, e.g. 30 becomes 30000.
            _options.AuthenticationTimeout = _authenticationTimeout * 1000;
            _options.GetCapabilitiesTimeout = _getCapabilitiesTimeout * 1000;
            _options.GetRecordsTimeout = _requestTimeout * 1000;
            _options.ShowLayerControlMenuOptions = _showLayerMenu;
            _options.ShowTableListMenuOptions = _showTableListMenu;
            // The timeout options are stored in CatalogServicesUI.
            CatalogServicesUI.ConfigurationData.TimeoutConfigurationData = _options.TimeoutConfigurationData;

            // Inverse of the load mapping with truncation: slider 80 gives 255 - 204 = 51, slider
            // 33 gives 255 - 84.15, stored as 170.
            _options.BBoxOverlayStyle.LayerTranslucency = (int)(255 - (sliderTranslucency.Value / 100 * 255));

            BorderColor = colorPickerBorder.SelectedColor;
            _options.BBoxOverlayStyle.Pen.Red = BorderColor.R;
            _options.BBoxOverlayStyle.Pen.Green = BorderColor.G;
            _options.BBoxOverlayStyle.Pen.Blue = BorderColor.B;
            _options.BBoxOverlayStyle.Pen.Pattern = BorderStyle;
            // SelectedItem holds one of the boxed ints added on load, so the cast yields the
            // chosen width.
            _options.BBoxOverlayStyle.Pen.Width = (int)comboBoxBorderWidth.SelectedItem;
            _options.BBoxOverlayStyle.Brush.Pattern = FillPattern;
            // Packs the picker colour back to 0xRRGGBB, mirroring the unpacking on load.
            _options.BBoxOverlayStyle.Brush.ForegroundColor =
                colorPickerFillForeground.SelectedColor.B | (colorPickerFillForeground.SelectedColor.G << 8) | (colorPickerFillForeground.SelectedColor.R << 16);
            if (checkBoxUseBackground.IsChecked == true)
            {
                _options.BBoxOverlayStyle.Brush.BackgroundColor =
                    colorPickerFillBackground.SelectedColor.B | (colorPickerFillBackground.SelectedColor.G << 8) |
                    (colorPickerFillBackground.SelectedColor.R << 16);
            }
            else
            {
                _options.BBoxOverlayStyle.Brush.BackgroundColor = -1;
            }

            // Setting DialogResult to true lets the caller of ShowDialog see that the options were
            // saved.
            DialogResult = true;
            Close();
        }

        /// <summary>
        /// Depth-first walk of the logical tree: checks the node itself, then each DependencyObject
        /// child, stopping at the first element with a validation error.
        /// </summary>
        private bool IsValid(DependencyObject node, bool setFocus)
        {

            if (node != null)
            {
                bool isValid = !Validation.GetHasError(node);
                if (!isValid)
                {
                    // Focus moves only when requested and only if the element can take input.
                    if (node is IInputElement && setFocus)
                        Keyboard.Focus((IInputElement)node);
                    return false;
                }
            }

            foreach (object subNode in LogicalTreeHelper.GetChildren(node))
            {
                if (subNode is DependencyObject)
                {
                    if (!IsValid((DependencyObject)subNode, setFocus))
                        return false;
                }
            }

            return true;
        }

        private void buttonHelp_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // The help file is looked up next to the executing assembly; a missing file or
                // other failure is reported in a message box instead of propagating.
                string pathToHelpFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "CatalogBrowser.chm");
                Help.ShowHelp(null, pathToHelpFile, HelpNavigator.TopicId, HelpIDs.ID_OptionsWindow);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format(ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.ErrorMessage.ErrorLaunchingHelp"),
                    ex.Message), ResourceManager.GetString("CatalogBrowser"));
            }
        
        }

        private void checkBoxUseBackground_Checked(object sender, RoutedEventArgs e)
        {
            colorPickerFillBackground.IsEnabled = true;
        }

        private void checkBoxUseBackground_Unchecked(object sender, RoutedEventArgs e)
        {
            // Unchecking clears the colour to Transparent; checking again only re-enables the
            // picker, so an earlier colour is not restored.
            colorPickerFillBackground.SelectedColor = Colors.Transparent;
            colorPickerFillBackground.IsEnabled = false;
        }

        private void buttonHelpFillPatterns_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                string pathToHelpFile = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "CatalogBrowser.chm");
                // Same help file as buttonHelp_Click, opened at the fill-pattern topic.
                Help.ShowHelp(null, pathToHelpFile, HelpNavigator.TopicId, HelpIDs.ID_OptionsWindowFillPatterns);
            }
            catch (Exception ex)
            {
                System.Windows.MessageBox.Show(string.Format(ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.ErrorMessage.ErrorLaunchingHelp"),
                    ex.Message), ResourceManager.GetString("CatalogBrowser"));
            }
        }
        #endregion
    }
}
