namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Defines in what unit line line width is expressed in.
    /// </summary>
    public enum LineWidthUnit
    {
        /// <summary>
        /// Style implied in pixels (1, 2, 3, 4).
        /// </summary>
        Pixel = 0,          //line width is measured in pixels

        /// <summary>
        /// Style implied in 1/72 inch (.5pt, 1pt, 2pt, 3pt).
        /// </summary>
        Point = 1       //line width is measured in points
    }
}
