using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows;
using SevenZipDecompress = LANVARIO.Ogc.Csw.SevenZip;

namespace LANVARIO.MelsaNex
{
    /// <summary>
    /// Unpacks a downloaded archive and returns the map files found in it; only the archive root is
    /// searched, then the first subdirectory that holds a match.
    /// </summary>
    public class ArchiveFileLauncher : IFileLauncher
    {
        private static readonly List<string> LAUNCHABLE_FILE_EXTENSIONS = null;

        static ArchiveFileLauncher()
        {
            LAUNCHABLE_FILE_EXTENSIONS = new List<string>();
            // The order of this list is a priority: the first extension that matches in a
            // directory wins and the others are not looked at.
            LAUNCHABLE_FILE_EXTENSIONS.Add("*.wor");
            LAUNCHABLE_FILE_EXTENSIONS.Add("*.tab");
            LAUNCHABLE_FILE_EXTENSIONS.Add("*.shp");
            // Geosets last: they are only reported as not supported.
            LAUNCHABLE_FILE_EXTENSIONS.Add("*.gst");
        }

        /// <see cref="IFileLauncher.CanLaunch"/>
        public bool CanLaunch(FileLaunchInfo info)
        {
            // The comparison is an exact, case-sensitive list lookup, so an extension like ".ZIP"
            // matches only if that exact form is in the list.
            return FileUtilities.SUPPORTED_ARCHIVE_EXTENSIONS.Contains(info.FileInfo.Extension);
        }

        /// <see cref="IFileLauncher.Launch"/>
        public List<FileLaunchInfo> Launch(FileLaunchInfo info, ref string tableName)
        {
            // create list to return
            List<FileLaunchInfo> filesToLaunch = new List<FileLaunchInfo>();

            // A null result means extraction failed and the user has already been shown the error;
            // an empty list is then returned.
            string workingDir = ExtractArchiveToUserSpecifiedDirectory(info.FileInfo.FullName);
            if (workingDir != null)
            {
                // first add file at working dir root
                AddFilesToLaunch(workingDir, ref filesToLaunch);

                // if nothing was found, try the subdirectories
                if (filesToLaunch.Count == 0)
                {
                    DirectoryInfo di = new DirectoryInfo(workingDir);
                    DirectoryInfo[] theDirs = di.GetDirectories();
                    foreach (DirectoryInfo dir in theDirs)
                    {
                        // Only one directory level below the root is searched; deeper folders are
                        // ignored.
                        string checkDir = workingDir + @"/" + dir.ToString();
                        AddFilesToLaunch(checkDir, ref filesToLaunch);

                        // take the very first dir that has launchable files
                        if (filesToLaunch.Count != 0)
                        {
                            break;
                        }
                    }
                }
            }

            return filesToLaunch;
        }

        /// <summary>
        /// Extracts the archive to a subdir in the user-specified output directory, providing 
        /// the full path to that subdir 
        /// </summary>
        /// <param name="archiveFilePath"></param>
        /// <returns></returns>
        private string ExtractArchiveToUserSpecifiedDirectory(string archiveFilePath)
        {
            string outputDir = InteropHelper.GetPreferencePath(0);
            // The folder is named after the archive, so archives with the same name extract into
            // the same folder and overwrite earlier contents.
            string workingDir = outputDir + @"\" + Path.GetFileNameWithoutExtension(archiveFilePath);
            if (!Directory.Exists(workingDir))
            {
                Directory.CreateDirectory(workingDir);
            }
            // 7z.dll is looked for in the same directory as the current assembly
            string assemblyFilePath = Assembly.GetExecutingAssembly().Location;
            // The folder that holds this assembly is used to find 7z.dll; if no backslash is found
            // the path is left unchanged and loading the library fails.
            int index = assemblyFilePath.LastIndexOf(@"\", System.StringComparison.InvariantCultureIgnoreCase);
            if (index > -1)
            {
                assemblyFilePath = assemblyFilePath.Substring(0, index + 1) + @"7z.dll";
            }
            try
            {
                SevenZipDecompress.UnZip dc = new SevenZipDecompress.UnZip(assemblyFilePath);
                dc.DoUnZip(archiveFilePath, workingDir);
            }
            catch (Exception ex)
            {
                ShowExtractError(ex);
                return null;
            }
            
            return workingDir;
        }

        /// <summary>
        /// Kept apart so that archives are extracted on a runtime without WPF.
        /// </summary>
        private static void ShowExtractError(Exception ex)
        {
            System.Windows.MessageBox.Show(ex.Message, CatalogServicesUI.ResourceManager.GetString("CatalogBrowser"), MessageBoxButton.OK, MessageBoxImage.Asterisk);
        }

        /// <summary>
        /// Finds files of the launchable extensions in the specified directory, adding them to the specified list
        /// </summary>
        /// <param name="targetDir"></param>
        /// <param name="filesToLaunch"></param>
        private void AddFilesToLaunch(string targetDir, ref List<FileLaunchInfo> filesToLaunch)
        {
            foreach (string ext in LAUNCHABLE_FILE_EXTENSIONS)
            {
                // The search is not recursive and matches the pattern against file names.
                string[] files = Directory.GetFiles(targetDir, ext);
                
                if (files.Length != 0)
                {
                    // all .tab files are launched
                    if (ext == "*.tab")
                    { 
                        foreach (String file in files) 
                        { 
                            string lowerFile = file;
                            lowerFile = lowerFile.ToLowerInvariant();

                            // Paths are lowercased before launching; this works on
                            // case-insensitive Windows file systems.
                            filesToLaunch.Add(new FileLaunchInfo(new FileInfo(lowerFile)));
                        }
                    }
                    // all .shp files are launched
                    else if (ext == "*.shp")
                    {
                        foreach (String file in files)
                        {
                            string lowerFile = file;
                            lowerFile = lowerFile.ToLowerInvariant();
                            filesToLaunch.Add(new FileLaunchInfo(new FileInfo(lowerFile)));
                        }
                    }
                    else
                    {
                        // only the first file is launched; file names are lowercased, as 7z files are
                        // sometimes case-fragile with respect to file names
                        string lowerFile = files[0].ToLowerInvariant();

                        // For workspaces and ".gst" files only one file is launched even if the
                        // folder holds several.
                        filesToLaunch.Add(new FileLaunchInfo(new FileInfo(lowerFile)));
                    }

                    // The loop stops after the first extension that produced matches, so a folder
                    // with a workspace never also launches its tables.
                    break;
                }
            }
        }
    }
}
