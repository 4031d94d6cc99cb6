/*
 * Pairs a color with a display name; each read of Brush builds a new solid brush.
 */
using System.Windows.Media;

namespace LANVARIO.MelsaNex
{
    public class ColorViewModel
    {
        public Color Color { get; set; }
        public System.Windows.Media.Brush Brush { get { return new SolidColorBrush(Color); } }
        public string Name { get; set; }
    }
}
