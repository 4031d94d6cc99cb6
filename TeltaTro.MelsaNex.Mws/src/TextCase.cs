namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Provides values for changing the case of font text.
    /// </summary>
    public enum TextCase : int
    {
        /// <summary>
        /// No case change.
        /// </summary>
        Default = 0x00,

        /// <summary>
        /// Force to all upper case.
        /// </summary>
        AllCaps = 0x200,
    }
}
