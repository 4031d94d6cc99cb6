namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Provides conversion methods from pixels to a physical unit.
    /// </summary>
    public interface IMwsController
    {
        /// <summary>
        /// Converts pixels to physical unit based on screen resolution.
        /// </summary>
        /// <param name="x">x pixels to convert.</param>
        MwsPoint ConvertPixelsToInches(MwsPoint x);
    }
}
