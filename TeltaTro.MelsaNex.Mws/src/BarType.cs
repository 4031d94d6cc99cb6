/*
 * Internal enum with two bar layouts, SideBySide (value 0) and Stacked (value 1).
 */
namespace TeltaTro.MelsaNex.Mws
{
    internal enum BarType { SideBySide, Stacked }
}
