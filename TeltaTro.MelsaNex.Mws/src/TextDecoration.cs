using System;

namespace TeltaTro.MelsaNex.Mws
{
    /// <summary>
    /// Provides values for various styles of underlining or striking out text.
    /// </summary>
    [Flags()]
    public enum TextDecoration : int
    {
        /// <summary>
        /// No underline or strikeout.
        /// </summary>
        None = 0,

        /// <summary>
        /// Enable underline.
        /// </summary>
        Underline = 4,

        /// <summary>
        /// Enable strikeout (line drawn thru text).
        /// </summary>
        Strikeout = 8,

        /// <summary>
        /// Enable underline and strikeout.
        /// </summary>
        All = Underline | Strikeout,
    }
}
