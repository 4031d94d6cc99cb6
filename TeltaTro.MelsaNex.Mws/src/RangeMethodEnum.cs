/*
 * Internal enum with six range methods, valued 0 through 5 in declaration order.
 */
namespace TeltaTro.MelsaNex.Mws
{
    internal enum RangeMethodEnum
    {
        /// <summary>
        /// Being zero, equalCount is also the enum's default value.
        /// </summary>
        equalCount = 0,
        equalSize,
        naturalBreak,
        standardDeviation,
        quantile,
        custom
    }
}
