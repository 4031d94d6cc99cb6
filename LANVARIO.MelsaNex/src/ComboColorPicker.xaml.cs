/*
 * A drop-down color picker that fills its list with every named color from the WPF Colors class
 * and keeps two dependency properties, SelectedColor and SelectedBrush, in step. Setting either
 * one updates the other through its change callback. The equality checks in both callbacks stop
 * the pair from calling each other forever. A color not yet in the list is added as an item named
 * by its hex text. Each real color change raises the bubbling ColorChanged routed event with the
 * old and new values.
 */
using System;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Reflection;
using TeltaTro.MelsaNex.Interop;
namespace LANVARIO.MelsaNex
{
    /// <summary>
    /// Interaction logic for ComboColorPicker.xaml
    /// </summary>
    public partial class ComboColorPicker : UserControl
    {
        public static readonly DependencyProperty SelectedColorProperty =
          DependencyProperty.Register("SelectedColor", typeof(Color), typeof(ComboColorPicker),
          new FrameworkPropertyMetadata(OnSelectedColorChanged));
        /// <summary>The currently selected color</summary>
        public Color SelectedColor
        {
            get { return (Color)GetValue(SelectedColorProperty); }
            set { SetValue(SelectedColorProperty, value); }
        }

        private static void OnSelectedColorChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var picker = obj as ComboColorPicker;
            Debug.Assert(picker != null);

            var newColor = (Color)args.NewValue;
            var oldColor = (Color)args.OldValue;

            if (newColor == oldColor) return;

            var curItem = picker.ColorList1.SelectedValue as ColorViewModel;
            // Scans the list only when the selected item does not already carry the new color,
            // then adds the color if no item has it.
            if (curItem==null || curItem.Color!=newColor )
            {
                                   if (!picker.ListContains(newColor))
                {
                    // Color.ToString gives hex text such as #FF102030, which AddColor keeps as the
                    // name because it starts with #.
                    picker.AddColor(newColor, newColor.ToString());
                }
            }

            // Setting the brush re-enters OnSelectedBrushChanged, which finds the colors equal and
            // stops there.
            picker.SelectedBrush = new SolidColorBrush(newColor);
            picker.OnColorChanged(oldColor, newColor);
        }

        bool ListContains(Color newColor)
        {
            foreach (var item in ColorList1.Items)
            {
                ColorViewModel viewModel = item as ColorViewModel;
                if (viewModel == null) continue;
                if (viewModel.Color == newColor) return true;
            }
            return false;
        }

        public static readonly DependencyProperty SelectedBrushProperty =
          DependencyProperty.Register("SelectedBrush", typeof(System.Windows.Media.Brush), typeof(ComboColorPicker),
          new FrameworkPropertyMetadata(OnSelectedBrushChanged));
        /// <summary> The currently selected solid color brush</summary>
        public System.Windows.Media.Brush SelectedBrush
        {
            get { return (System.Windows.Media.Brush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        private static void OnSelectedBrushChanged(DependencyObject obj, DependencyPropertyChangedEventArgs args)
        {
            var picker = (ComboColorPicker)obj;
            // Only SolidColorBrush values are accepted; any other brush type throws
            // InvalidCastException here. E.g. setting a red brush sets SelectedColor to red, whose
            // callback sets a fresh red brush, and this check then ends the round trip.
            var newBrush = (SolidColorBrush)args.NewValue;
            if (picker.SelectedColor != newBrush.Color)
                picker.SelectedColor = newBrush.Color;
        }

        /// <summary>Event for handling color changes</summary>
        public event RoutedPropertyChangedEventHandler<Color> ColorChanged
        {
            add { AddHandler(ColorChangedEvent, value); }
            remove { RemoveHandler(ColorChangedEvent, value); }
        }
        public static readonly RoutedEvent ColorChangedEvent =
          EventManager.RegisterRoutedEvent
          ("ColorChanged", RoutingStrategy.Bubble,
          typeof(RoutedPropertyChangedEventHandler<Color>), typeof(ComboColorPicker));

        /// <summary>
        /// Raises ColorChanged so it bubbles from the picker up through its parent elements.
        /// </summary>
        protected virtual void OnColorChanged(Color oldValue, Color newValue)
        {
            RoutedPropertyChangedEventArgs<Color> args
              = new RoutedPropertyChangedEventArgs<Color>(oldValue, newValue);
            args.RoutedEvent = ColorChangedEvent;
            RaiseEvent(args);
        }

        public ComboColorPicker()
        {
            
            InitializeComponent();
            InitializeColors();
        }
               
        /// <summary> A brush that paints a checker board pattern. Used for visualizing transparency</summary>
        private static System.Windows.Media.Brush _CheckerBrush = CreateCheckerBrush();
        public static System.Windows.Media.Brush CheckerBrush
        {
            get { return _CheckerBrush; }
        }
        public void InitializeColors()
        {
            // Cleared first so a repeated call does not duplicate every entry.
            ColorList1.Items.Clear();
       
            var type = typeof(Colors);
            // Each public static Color property of Colors becomes one item, named by its property
            // name.
            var props = type.GetProperties();
            foreach (var prop in props )
                AddColor((Color)prop.GetValue(null, null), prop.Name);
         
ColorList1.SelectedValuePath = "Color";
        }
        private void AddColor(Color color, string name)
        {
            // Names starting with # come from OnSelectedColorChanged and are kept as they are;
            // property names are spaced out.
            if (!name.StartsWith("#", StringComparison.Ordinal))
                name = NiceName(name);
            var cvm = new ColorViewModel { Color = color, Name =  name};
            ColorList1.Items.Add(cvm);
        }
        /// <summary>
        /// Puts a space before each capital letter after the first, e.g. LightSeaGreen becomes
        /// Light Sea Green.
        /// </summary>
        private static string NiceName(string name)
        {
            var sb = new StringBuilder();
            for (int i = 0; i < name.Length; i++)
            {
                if (i > 0 && char.IsUpper(name[i])) sb.Append(" ");
                sb.Append(name[i]);
            }
            return sb.ToString();
        }

        /// <summary>
        /// Draws an 8 by 8 white square with black 4 by 4 squares in its top-left and bottom-right
        /// quarters. The 0.5 by 0.5 viewport is relative to the painted area by default, so the
        /// tile repeats twice across and twice down.
        /// </summary>
        public static System.Windows.Media.Brush CreateCheckerBrush()
        {
            var brush = new DrawingBrush();
            var background = new GeometryDrawing(Brushes.White, null,
              new RectangleGeometry(new Rect(0, 0, 8, 8)));
            var rects = new GeometryGroup();
            rects.Children.Add(new RectangleGeometry(new Rect(0, 0, 4, 4)));
            rects.Children.Add(new RectangleGeometry(new Rect(4, 4, 4, 4)));
            var checkers = new GeometryDrawing(Brushes.Black, null, rects);
            var dGroup = new DrawingGroup();
            dGroup.Children.Add(background);
              dGroup.Children.Add(checkers);
              brush.Drawing = dGroup;
            brush.Viewport = new Rect(0, 0, .5, .5);
            brush.TileMode = TileMode.Tile;
            return brush;

        }

    }
}
