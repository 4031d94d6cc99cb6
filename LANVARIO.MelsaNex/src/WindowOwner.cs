/*
 * Keeps a native window handle and asks MetadataManager to make it the owner of WPF windows passed
 * to SetWindowOwner.
 */
using System;
using System.Windows;

namespace LANVARIO.MelsaNex
{
    public class WindowOwner
    {
        #region Class Members

        private IntPtr _hwnd = IntPtr.Zero;

        #endregion

        public WindowOwner(IntPtr hwnd)
        {
            _hwnd = hwnd;
        }

        public void SetWindowOwner(Window window)
        {
            MetadataManager.SetWindowOwner(window, _hwnd);
        }
    }
}
