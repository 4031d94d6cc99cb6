namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Specified whether text should be bold or not.
    /// </summary>
    public enum FontWeight
    {
        /// <summary>
        /// Not bold.
        /// </summary>
        Normal = 200,

        /// <summary>
        /// Bold.
        /// </summary>
        Bold = 400,
    }
}
