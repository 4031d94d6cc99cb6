using System;

namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Specifies style properties for combined bitmaps.
    /// </summary>
    [Flags]
        public enum BitmapStyles
    {
        /// <summary>None of the following styles are applied.
        /// </summary>
        None = 0x00,

        /// <summary>
        /// Turns white into another color.
        /// </summary>             
        ShowWhiteBackground = 0x01,

        /// <summary>
        /// Applies the fill color.
        /// </summary>               
        ApplyColor = 0x02,

        /// <summary>Applies native size (zoom level 1).
        /// </summary>             
        NativeSize = 0x04,

        /// <summary>Applies all of the previous settings.
        /// </summary>
        All = ShowWhiteBackground | ApplyColor | NativeSize
        }
}
