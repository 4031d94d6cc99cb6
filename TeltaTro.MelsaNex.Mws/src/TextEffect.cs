namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Provides values for various formatting effects for font text.
    /// </summary>
    public enum TextEffect
    {
        /// <summary>
        /// No effect.
        /// </summary>
        None = 0x00,         //(implied by Zero in collection)
    
        /// <summary>
        /// Enable a rectangular box around font text.
        /// </summary>
        Box = 0x10,          //(implied by four in collection)

        /// <summary>
        /// Enable a halo (fuzzy edges--like temporary selection) for the text.
        /// </summary>
        Halo = 0x0100,		 // (implied by nine in collection)
    }
}
