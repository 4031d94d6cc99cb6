/*
 * Plain data types for window geometry and docking state. RECT uses sequential layout so its four
 * ints can be marshalled as a native rectangle. DockState holds a dock position, two sizes and a
 * pin flag, and DockWindowState groups the floating, visibility, float and dock state of one
 * window. SetDockPosition turns a stored name back into a DockPosition.
 */
using System;
using System.Runtime.InteropServices;
using TeltaTro.MelsaNex.Interop;

namespace LANVARIO.MelsaNex
{
    [StructLayout(LayoutKind.Sequential)]
    public struct RECT
    {
        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public RECT(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }
    }

    public struct DockState
    {
        public DockPosition Position;
        public int CX;
        public int CY;
        public bool Pinned;

        /// <summary>
        /// Compares the argument with each enum name using case-sensitive Equals. Any other string,
        /// such as "docked_left" or an empty one, falls back to DOCKED_LEFT, and a null argument
        /// throws.
        /// </summary>
        public void SetDockPosition(string docPosition)
        {
            if (docPosition.Equals(DockPosition.DOCKED_LEFT.ToString()))
            {
                Position = DockPosition.DOCKED_LEFT;
            }
            else if (docPosition.Equals(DockPosition.DOCKED_RIGHT.ToString()))
            {
                Position = DockPosition.DOCKED_RIGHT;
            }
            else if (docPosition.Equals(DockPosition.DOCKED_TOP.ToString()))
            {
                Position = DockPosition.DOCKED_TOP;
            }
            else if (docPosition.Equals(DockPosition.DOCKED_BOTTOM.ToString()))
            {
                Position = DockPosition.DOCKED_BOTTOM;
            }
            else if (docPosition.Equals(DockPosition.FLOATING.ToString()))
            {
                Position = DockPosition.FLOATING;
            }
            else
            {
                Position = DockPosition.DOCKED_LEFT;
            }
        }
    }

    public class DockWindowState
    {
        public bool Floating;
        public bool Visible;
        public FloatState FloatState;
        public DockState DockState;
    }
}
