/*
 * Declines .gst geoset files with an information message instead of opening them. Also wraps a
 * native window handle for Windows Forms calls that take an IWin32Window.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows;
using System.Windows.Forms;
using LANVARIO.MelsaNex;
using CatalogServicesUI;
using MessageBox=System.Windows.MessageBox;
using Point=System.Drawing.Point;
using Rectangle=System.Drawing.Rectangle;

namespace LANVARIO.MelsaNex
{
    public class TeltaTroGeosetFileLauncher : IFileLauncher
    {
        #region IFileLauncher Members

        public bool CanLaunch(FileLaunchInfo info)
        {
            // The comparison ignores case, so .GST also matches.
            return info.FileInfo.Extension.Equals(".gst", StringComparison.InvariantCultureIgnoreCase);
        }

        public List<FileLaunchInfo> Launch(FileLaunchInfo info, ref string tableName)
        {
            // Opens nothing and returns null after the message.
            MessageBox.Show(ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.Message.GSTFileNotSupported"),
                CatalogServicesUI.ResourceManager.GetString("CatalogBrowser"), MessageBoxButton.OK, MessageBoxImage.Information);
            return null;
        }

        #endregion
    }
    /// <summary>
    /// Exposes a raw window handle through IWin32Window, e.g. to give a Windows Forms dialog an
    /// owner.
    /// </summary>
    internal class WindowWrapper : IWin32Window
    {
        private IntPtr _hwnd;

        public WindowWrapper(IntPtr handle)
        {
            _hwnd = handle;
        }

        public IntPtr Handle
        {
            get { return _hwnd; }
        }
    }

}
