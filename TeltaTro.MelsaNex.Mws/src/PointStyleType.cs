namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Specifies the type of point style.
    /// </summary>
    public enum PointStyleType
    {
        /// <summary>
        /// The point is based on a TrueType font character.
        /// </summary>
        TrueTypeFont,

        /// <summary>
        /// The point is based on a bitmap image.
        /// </summary>
        Bitmap,

        /// <summary>
        /// The point is based on a simple vector symbol.
        /// </summary>
        SimpleVector,
    }
}
