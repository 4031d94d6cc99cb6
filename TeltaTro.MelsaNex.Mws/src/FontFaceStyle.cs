namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Specifies whether text should be italic or normal.
    /// </summary>
    public enum FontFaceStyle
    {
        /// <summary>
        /// Not italic.
        /// </summary>
        Normal = 0,

        /// <summary>
        /// Italic.
        /// </summary>
        Italic = 2,
    }
}
