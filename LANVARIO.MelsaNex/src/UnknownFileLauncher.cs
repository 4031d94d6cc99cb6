/*
 * Accepts every file and hands its full path to Process.Start, returning no further files to
 * launch.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows;
using LANVARIO.MelsaNex;

namespace LANVARIO.MelsaNex
{
    public class UnknownFileLauncher : IFileLauncher
    {
        #region IFileLauncher Members

        public bool CanLaunch(FileLaunchInfo info)
        {
            return true; // This handler can launch any file
        }

        public List<FileLaunchInfo> Launch(FileLaunchInfo info, ref string tableName)
        {
            Process.Start(info.FileInfo.FullName);
            return null;
        }

        #endregion
    }
}
