using System;
using System.Collections.Generic;
using System.IO;
using System.Text.RegularExpressions;
using Microsoft.Win32;
using SchemaProviderDefinitions;
using System.Net;

namespace LANVARIO.MelsaNex
{
    /// <summary>
    /// Handles archive links reached over HTTP or a UNC path by downloading them to a temporary
    /// file that is launched and removed later.
    /// </summary>
    public class WebArchiveDistributionInfoHandler : IDistributionInfoHandler
    {
        private string _extension;
        private FileInfo _fileInfo;

        /// <summary>
        /// Gets the extension from the FileName in the provided URL
        /// </summary>
        /// <param name="url">URL of the metadata</param>
        /// <returns>FileName extension</returns>
        private string GetExtension(string url)
        {
            // Lazy initialize extension in case info has not been checked yet
            if (_extension == null)
            {
                // The first supported extension that ends the path or a parameter value wins, so
                // "x.tar.gz" gives ".gz" and a host such as "www.7zip.org" gives none.
                foreach (string ext in FileUtilities.SUPPORTED_ARCHIVE_EXTENSIONS)
                {
                    if (Regex.IsMatch(url, Regex.Escape(ext) + "($|[?&#])", RegexOptions.IgnoreCase))
                    {
                        _extension = ext;
                        break;
                    }
                }
            }

            // The result is cached for the life of the handler, so one instance must not be reused
            // for URLs with different extensions.
            return _extension;
        }

        /// <see cref="IDistributionInfoHandler.CanHandle"/>
        public bool CanHandle(IDistributionInfo info)
        {
            // "http" also matches "https"; the prefix test is case-sensitive.
            return (info.Url.StartsWith("http") || info.Url.StartsWith("\\\\")) && GetExtension(info.Url) != null;
        }

        /// <see cref="IDistributionInfoHandler.Handle"/>
        public List<FileLaunchInfo> Handle(IDistributionInfo info)
        {
            string extension = GetExtension(info.Url);
            string tempPath = FileUtilities.GetTempFilePathWithExtension(extension);
            
            // download the zip, will launch later
            DownloadArchive(info.Url, tempPath);
            // The temporary file is remembered so Cleanup can delete it after launching.
            _fileInfo = new FileInfo(tempPath);

            List<FileLaunchInfo> filesToLaunch = new List<FileLaunchInfo>();
            filesToLaunch.Add(new FileLaunchInfo(_fileInfo));

            return filesToLaunch;
        }

        /// <see cref="IDistributionInfoHandler.Cleanup"/>
        public void Cleanup()
        {
            if (_fileInfo != null)
            {
                _fileInfo.Delete();
            }
        }

        /// <see cref="IDistributionInfoHandler.SaveAs(IDistributionInfo)"/>
        public void SaveAs(IDistributionInfo info)
        {
            SaveFileDialog sfd = new SaveFileDialog();
            // prep the extension used
            string extension = GetExtension(info.Url);
            sfd.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Personal);

            // The name is cut at the first occurrence of the extension, then at the last
            // separator, so ".../get?file=roads.zip" suggests "roads.zip".
            string testName = info.Url.Substring(0, info.Url.ToLower().IndexOf(extension));
            int pos = testName.LastIndexOfAny(new char[] { '/', '\\', '&', '=' });
            if (pos > 0)
            {
                testName = testName.Substring(pos + 1);
            }
            sfd.FileName = testName + extension;
            sfd.DefaultExt = extension;

            if (sfd.ShowDialog() == true)
            {
                string filePath = sfd.FileName;
                DownloadArchive(info.Url, filePath);
            }
        }

        /// <summary>
        /// Downloads a archive from the specified to the specified file path on the local machine
        /// </summary>
        /// <param name="url"></param>
        /// <param name="filePath"></param>
        private void DownloadArchive(string url, string filePath)
        {
            // DownloadFile blocks until done and throws on network or file errors; the client is
            // disposed either way.
            using (WebClient webDownloader = new WebClient())
                webDownloader.DownloadFile(url, filePath);
        }
    }
}
