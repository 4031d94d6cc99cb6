using System;

namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Defines attributes for style retrievals.
    /// </summary>
    public class StyleAttributes
    {
        /// <summary>
        /// Attributes for brush style retrievals.
        /// </summary>
        [Flags]
        public enum InteriorAttributes
        {
            /// <summary>
            /// Style retrieve is skipped.
            /// </summary>
            None = 0,
            /// <summary>
            /// Retrieve the Pattern information.
            /// </summary>
            Pattern = 1,
            /// <summary>
            /// Retrieve the ForeColor information.
            /// </summary>
            ForeColor = 2,
            /// <summary>
            /// Retrieve the BackColor information.
            /// </summary>
            BackColor = 4,
            /// <summary>
            /// Retrieve the Transparent information.
            /// </summary>
            Transparent = 8,
            /// <summary>
            /// Retrieve all the above.
            /// </summary>
            SimpleInteriorAll = Pattern | ForeColor | BackColor | Transparent
        }
        /// <summary>
        /// Attributes for pen style retrievals.
        /// </summary>
        [Flags]
        public enum LineAttributes
        {
            /// <summary>
            /// Style retrieve is skipped.
            /// </summary>
            None = 0,
            /// <summary>
            /// Retrieve the Width information.
            /// </summary>
            Width = 1,
            /// <summary>
            /// Retrieve the Color information.
            /// </summary>
            Color = 2,
            /// <summary>
            /// Retrieve the Pattern information.
            /// </summary>
            Pattern = 4,
            /// <summary>
            /// Retrieve the Interleaved information.
            /// </summary>
            Interleaved = 8,
            /// <summary>
            /// Retrieve all the above.
            /// </summary>
            SimpleLineAll = Width | Color | Pattern | Interleaved
        }
        /// <summary>
        /// Attributes for symbol style retrievals.
        /// </summary>
        [Flags]
        public enum PointAttributes
        {
            /// <summary>
            /// Style retrieve is skipped.
            /// </summary>
            None = 0,
            /// <summary>
            /// Retrieve the Color information.
            /// </summary>
            Color = 1,
            /// <summary>
            /// Retrieve the Size information.
            /// </summary>
            Size = 2,
            /// <summary>
            /// Retrieve all the above.
            /// </summary>
            BaseAll = Color | Size,
            /// <summary>
            /// Retrieve the simple vector code information.
            /// </summary>
            VectorCode = 32,
            /// <summary>
            /// Retrieve all the above.
            /// </summary>
            SimpleVectorAll = BaseAll | VectorCode,
            /// <summary>
            /// Retrieve the bitmap name.
            /// </summary>
            BitmapName = 256,
            /// <summary>
            /// Retrieve the bitmap show white background information.
            /// </summary>
            BitmapShowWhiteBackground = 1024,
            /// <summary>
            /// Retrieve the bitmap apply color information.
            /// </summary>
            BitmapApplyColor = 2048,
            /// <summary>
            /// Retrieve the bitmap native size information.
            /// </summary>
            BitmapNativeSize = 512,
            /// <summary>
            /// Retrieve the base and bitmap information.
            /// </summary>
            BitmapAll = BaseAll | BitmapName | BitmapShowWhiteBackground | BitmapApplyColor | BitmapNativeSize,
            /// <summary>
            /// Retrieve the font information.
            /// </summary>
            Font = 4096,
            /// <summary>
            /// Retrieve the anlge information.
            /// </summary>
            FontAngle = 8192,
            /// <summary>
            /// Retrieve the font code information.
            /// </summary>
            FontCode = 32768,
            /// <summary>
            /// Retrieve the base and font information.
            /// </summary>
            FontAll = BaseAll | Font | FontAngle | FontCode
        }
        /// <summary>
        /// Attributes for font style retrievals.
        /// </summary>
        [Flags]
        public enum FontAttributes
        {
            /// <summary>
            /// Style retrieve is skipped.
            /// </summary>
            None = 0,

            #region fields for FAMILY
            /// <summary>
            /// Retrieve the Weight information.
            /// </summary>
            FontWeight = 1,
            /// <summary>
            /// Retrieve the FaceStyle information.
            /// </summary>
            FontFaceStyle = 2,
            /// <summary>
            /// Retrieve the TextDecoration information.
            /// </summary>
            TextDecoration = 4,
            /// <summary>
            /// Retrieve the Shadow information.
            /// </summary>
            Shadow = 32,
            /// <summary>
            /// Retrieve the TextEffect information.
            /// </summary>
            TextEffect = 256,
            /// <summary>
            /// Retrieve the TextCase information.
            /// </summary>
            TextCase = 512,
            /// <summary>
            /// Retrieve the DoubleSpace information.
            /// </summary>
            DblSpace = 1024,
            #endregion

            /// <summary>
            /// Retrieve the Size information.
            /// </summary>
            Size = 2048,
            /// <summary>
            /// Retrieve the ForeColor information.
            /// </summary>
            ForeColor = 4096,
            /// <summary>
            /// Retrieve the BackColor information.
            /// </summary>
            BackColor = 8192,
            /// <summary>
            /// Retrieve the Name information.
            /// </summary>
            Name = 131072,
            /// <summary>
            /// Retrieve the All of the FontAttribute information.
            /// </summary>
            All = FontWeight | FontFaceStyle | TextDecoration | Shadow | TextEffect | DblSpace | TextCase | Size | BackColor | ForeColor | Name
        }

        /// <summary>
        /// Attributes for image style retrievals.
        /// </summary>
        [Flags]
        public enum ImageAttributes
        {
            /// <summary>
            /// Style retrieve is skipped.
            /// </summary>
            None = 0,

            /// <summary>
            /// Retrieve the Grayscale information.
            /// </summary>
            Grayscale = 1,

            /// <summary>
            /// Retrieve the Transparent information.
            /// </summary>
            Transparent = 2,

            /// <summary>
            /// Retrieve the TransparentColor information.
            /// </summary>
            TransparentColor = 4,

            /// <summary>
            /// Retrieve the Alpha information.
            /// </summary>
            Alpha = 8,

            /// <summary>
            /// Retrieve the Contrast information.
            /// </summary>
            Contrast = 16,

            /// <summary>
            /// Retrieve the Brightness information.
            /// </summary>
            Brightness = 32,

            /// <summary>
            /// Retrieve all of the above Raster Image attributes.
            /// </summary>
            RasterAll = Grayscale | Transparent | TransparentColor | Alpha | Contrast | Brightness,

            /// <summary>
            /// Retrieve the HillShade information.
            /// </summary>
            Hillshade = 256,

            /// <summary>
            /// Retrieve the Inflections information.
            /// </summary>
            Inflections = 512,

            /// <summary>
            /// Retrieve the NullIsTransparent information.
            /// </summary>
            NullIsTransparent = 1024,

            /// <summary>
            /// Retrieve the NullColor information.
            /// </summary>
            NullColor = 2048,

            /// <summary>
            /// Retrieve the Grid Image attributes.
            /// </summary>
            GridAll = Grayscale | Alpha | Contrast | Brightness | Hillshade | Inflections | NullIsTransparent | NullColor,
        }
    }
}
