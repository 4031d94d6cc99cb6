/*
 * A struct carrying one RECT value in its Rect field.
 */
namespace LANVARIO.MelsaNex
{
    public struct FloatState
    {
        public RECT Rect;
    }
}
