/*
 * Launches downloaded raster images: CanLaunch accepts a file whose extension appears in a
 * localized list of supported raster extensions, and Launch either registers it as a table through
 * InteropHelper, producing a .tab file in the temp area, or hands it to the shell. Both extension
 * lists are read from resource strings on first use and cached per instance.
 */
using System;
using System.Collections.Generic;
using System.IO;


using TeltaTro;



namespace LANVARIO.MelsaNex
{
    // Handles downloads of raster images.
    public class RasterImageFileLauncher : IFileLauncher
    {
        #region Class Members
        /// <summary>
        /// Semicolon-separated entries from the resource string; compared against
        /// FileInfo.Extension, which includes the leading dot.
        /// </summary>
        private string[] _rasterExt = null;
        private string[] _selfRegisteredRasterExt = null;

        #endregion

        #region IFileLauncher Members

        // Only launch rasters that are supported by TeltaTro Pro,
        // determined by the file extension.
        public bool CanLaunch(FileLaunchInfo info)
        {
            if(_rasterExt == null) GetSupportedExtensions();
            // Loaded here because Launch reads this list without loading it, so Launch must be
            // called on an instance whose CanLaunch has already run, as FileLaunchers.GetLauncher
            // does.
            if(_selfRegisteredRasterExt == null) GetSelfRegisteredRasterExtensions();

            foreach (string currentFileExtension in _rasterExt)
            {
                if (info.FileInfo.Extension.Equals(currentFileExtension, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        private void GetSupportedExtensions()
        {
            string exts = ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.RasterImageFileLauncher.Extensions");
            _rasterExt = exts.Split(';');
        }

        private void GetSelfRegisteredRasterExtensions()
        {
            string exts = ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.RasterImageFileLauncher.SelfRegisteredExtensions");
            _selfRegisteredRasterExt = exts.Split(';'); 
        }

        private bool isSelfRegisteredRaterFile(string extension)
        {
            foreach (string currentFileExtension in _selfRegisteredRasterExt)
            {
                if (extension.Equals(currentFileExtension, StringComparison.InvariantCultureIgnoreCase))
                {
                    return true;
                }
            }

            return false;
        }

        // Register a self-registered raster image and return the FileLaunchInfo
        // for the resulting .tab file; other rasters are opened by the shell.
        public List<FileLaunchInfo> Launch(FileLaunchInfo info, ref string tableName)
        {
            List<FileLaunchInfo> files = null;
            if (isSelfRegisteredRaterFile(info.FileInfo.Extension))
            {
                // Create a raster.tab file in the temp directory.
                string root = FileUtilities.GetMelsaNexTempFilePathWithoutExtension();
                // The temp base path gets a .tab extension; RegisterRasterImage writes to this
                // path and the returned FileLaunchInfo points at it.
                string tabFilePath = root + ".tab";

                InteropHelper.RegisterRasterImage(
                    info.FileInfo.ToString(),
                    tabFilePath);

                files = new List<FileLaunchInfo>();
                files.Add(new FileLaunchInfo(new FileInfo(tabFilePath)));
            }
            else
            {
                // In this branch files stays null, so the caller receives null rather than an
                // empty list.
                System.Diagnostics.Process.Start(info.FileInfo.FullName);
            }

            return files;
        }
        
        #endregion
    }
}
