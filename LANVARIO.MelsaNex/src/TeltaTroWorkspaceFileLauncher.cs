/*
 * Hands a .wor file, matched without regard to case, to the host application as a Run Application
 * command with the quoted full path. Nothing is read back, so Launch always returns null and
 * leaves tableName as it was.
 */
using System;
using System.Collections.Generic;
using TeltaTro.MelsaNex.Interop;

namespace LANVARIO.MelsaNex
{
    public class TeltaTroWorkspaceFileLauncher : IFileLauncher
    {

        #region IFileLauncher Members

        public bool CanLaunch(FileLaunchInfo info)
        {
            return info.FileInfo.Extension.Equals(".wor", StringComparison.InvariantCultureIgnoreCase);
        }

        public List<FileLaunchInfo> Launch(FileLaunchInfo info, ref string tableName)
        {
            string cmd = string.Format("Run Application \"{0}\"", info.FileInfo.FullName);
            InteropServices.TeltaTroApplication.Do(cmd);
            return null;
        }

        #endregion
    }
}
