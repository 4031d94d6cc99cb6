namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Specifies the format of the output of GetStyleString().
    /// </summary>
    public enum StyleStringType
    {
        /// <summary>
        /// Produces code formatted for use in MapBasic.
        /// </summary>
        MapBasic = 1,

        /// <summary>
        /// Produces a human-readable multi-line string.
        /// </summary>
        Verbose
    }
}
