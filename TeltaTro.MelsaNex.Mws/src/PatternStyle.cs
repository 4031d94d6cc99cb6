namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Specifies the fill pattern.
    /// </summary>
    public enum PatternStyle
    {
        /// <summary>
        /// No fill (implied by zero in collection.)
        /// </summary>
        None = 0,

        /// <summary>
        /// Hollow fill (implied by minus one in collection.)
        /// </summary>
        Hollow = 1,

        /// <summary>
        /// Solid fill (implied by one in collection.)
        /// </summary>
        Solid = 2,

        /// <summary>
        /// Horizontal line fill (implied by two in collection.)
        /// </summary>
        Horizontal = 3,

        /// <summary>
        /// Vertical line fill (implied by three in collection.)
        /// </summary>
        Vertical = 4,

        /// <summary>
        /// Forward diagonal line fill (implied by four in collection.)
        /// </summary>
        FDiag = 5,

        /// <summary>
        /// Backward diagonal line fill (implied by five in collection.)
        /// </summary>
        BDiag = 6,

        /// <summary>
        /// Cross line fill (implied by six in collection.)
        /// </summary>
        Cross = 7,

        /// <summary>
        /// Diagonal cross fill (implied by seven in collection.)
        /// </summary>
        DiagCross = 8,
    }
}
