/*
 * Picks the launcher for a file by testing launchers in registration order and returning a new
 * instance of the first whose CanLaunch accepts it.
 */
using System;
using System.Collections.Generic;
using TeltaTro;

namespace LANVARIO.MelsaNex
{
    public static class FileLaunchers
    {
        #region Class Members

        /// <summary>
        /// Created lazily by Launchers; the instances are only templates for
        /// Activator.CreateInstance.
        /// </summary>
        private static List<IFileLauncher> _launchers = null;

        private static List<IFileLauncher> Launchers
        {
            get
            {
                if (_launchers == null)
                {
                    _launchers = new List<IFileLauncher>();
                    // Add launchers starting with the most specific to the most generic.
                    _launchers.Add(new TeltaTroTabFileLauncher());
                    _launchers.Add(new TeltaTroWorkspaceFileLauncher());
                    _launchers.Add(new TeltaTroGeosetFileLauncher());
                    _launchers.Add(new EsriShapeFileLauncher());
                    _launchers.Add(new ArchiveFileLauncher());
                    _launchers.Add(new RasterImageFileLauncher());
                   // Last in the list, so it is consulted only after the specific launchers
                   // decline.
                   _launchers.Add(new UnknownFileLauncher());
                }
                return _launchers;
            }
        }

        #endregion

        #region Class Methods

        public static IFileLauncher GetLauncher(FileLaunchInfo info)
        {
            foreach (IFileLauncher launcher in Launchers)
            {
                // New instance each call, so per-instance caches such as those in
                // RasterImageFileLauncher are rebuilt for every lookup.
                IFileLauncher retVal = Activator.CreateInstance(launcher.GetType()) as IFileLauncher;
                if (retVal.CanLaunch(info))
                {
                    return retVal;
                }
            }
            // Null if no launcher accepts the file.
            return null;
        }

        #endregion
    }
}
