/*
 * Shows a WPF window as a modal dialog over a native owner window handle, disabling that owner
 * while the dialog is open and enabling it again on close. ShowModalDialog stores the owner and
 * options in fields, then calls the base ShowDialog. OnSourceInitialized reads those fields once
 * the window handle exists: it disables the owner, rewrites the window style and, if asked,
 * removes the icon. OnClosing enables the owner again only if this dialog disabled it. Calling
 * ShowDialog on this type throws, so ShowModalDialog is the entry point.
 */
using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;

namespace TeltaTro.MelsaNex.Base
{
    public class WpfModalDialog : Window
    {
        private WindowInteropHelper _windowInteropHelper;
        /// <summary>
        /// True only when this dialog disabled an owner that was enabled, so closing never enables
        /// an owner that other code had already disabled.
        /// </summary>
        private bool _reenable;
        private bool _noSystemMenu;
        /// <summary>
        /// Extra style bits that SetDialogStyle clears. It is zero unless the three-argument
        /// overload sets it, and it keeps its value for later shows of the same instance.
        /// </summary>
        private int _removeWindowStyles;

        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern bool EnableWindow
                                (
                                    IntPtr hWnd,
                                    bool bEnable
                                );
        [DllImport("user32", CharSet = CharSet.Auto)]
        private static extern bool IsWindowEnabled
                                (
                                    IntPtr hWnd
                                );

        public WpfModalDialog()
        {
        }

        /// <summary>
        /// For dialogs that a host controller opens; the base dialog itself needs nothing from it.
        /// </summary>
        public WpfModalDialog(object controller)
        {
        }

        /// <summary>
        /// Title text a dialog sets beside its Title.
        /// </summary>
        public string OverrideTitle { get; set; }

        private void SetDialogStyle() 
        {
          const Int32 WS_MAXIMIZEBOX = 0x10000;
          const Int32 WS_MINIMIZEBOX = 0x20000;
          const Int32 WS_POPUP       = unchecked((Int32)0x80000000);
          const Int32 DS_MODALFRAME  = 0x80;

          // A helper of its own, since _windowInteropHelper is set only by ShowModalDialog.
          IntPtr handle = new WindowInteropHelper(this).Handle;
          Int32 style = Win32Helper.GetWindowLong(handle, (int)Win32Helper.Win32Const.GWL_STYLE);
          // With _removeWindowStyles at 0, only the maximize and minimize box bits are cleared;
          // any bits the caller passes are cleared as well.
          style &= ~(_removeWindowStyles | WS_MAXIMIZEBOX | WS_MINIMIZEBOX);
          style |= WS_POPUP | DS_MODALFRAME;
          Win32Helper.SetWindowLong(handle, (int)Win32Helper.Win32Const.GWL_STYLE, style);
        }
        protected override void OnSourceInitialized(EventArgs e)
        {
            // Runs during base.ShowDialog, once the handle exists. _windowInteropHelper is null
            // when the window is shown any other way, so the owner is left untouched.
            if (_windowInteropHelper != null && IsWindowEnabled(_windowInteropHelper.Owner))
            {
                EnableWindow(_windowInteropHelper.Owner, false);
                _reenable = true;
            }
            SetDialogStyle();
            if (_noSystemMenu)
            {
                Win32Helper.RemoveIcon(this);
            }
            base.OnSourceInitialized(e);
        }
        protected override void OnClosing(CancelEventArgs e)
        {
            // Re-enable the owner while this window still exists, so Windows can hand activation
            // back to the owner; not when a handler has cancelled the closing.
            base.OnClosing(e);
            // When a handler cancels, the dialog stays open, so the owner must stay disabled.
            if (!e.Cancel && _windowInteropHelper != null && _reenable)
            {
                EnableWindow(_windowInteropHelper.Owner, true);
            }
        }
        public new bool? ShowDialog()
        {
            throw new NotImplementedException("ShowDialog not implemented. Use ShowModalDialog instead.");
        }
        public bool? ShowModalDialog(IntPtr owner, bool noSystemMenu)
        {
            _windowInteropHelper = new WindowInteropHelper(this) {Owner = owner};
            _noSystemMenu = noSystemMenu;
            bool? retVal = base.ShowDialog();
            // Dropping the helper after the dialog returns means later initialization or closing
            // events do not act on this owner handle.
            _windowInteropHelper = null;
            return retVal;
        }

        public bool? ShowModalDialog(IntPtr owner, bool noSystemMenu, int removeWindowStyles)
        {
          // Stored before the show starts, because SetDialogStyle reads it during
          // OnSourceInitialized.
          _removeWindowStyles = removeWindowStyles;
          return ShowModalDialog(owner, noSystemMenu);
        }
    }
}
