using SharpCompress.Archives;
using SharpCompress.Common;

namespace LANVARIO.Ogc.Csw.SevenZip
{
    /// <summary>
    /// Extracts an archive (.zip, .7z, .rar, .tar, .gz) into a folder. The extraction is done by
    /// the SharpCompress library, so the native 7z.dll is not needed; its path is kept for
    /// callers that pass it.
    /// </summary>
    public class UnZip
    {
        private string m_libraryPath;

        public UnZip(string libraryPath)
        {
            m_libraryPath = libraryPath;
        }

        /// <summary>
        /// Writes every entry of the archive below the output folder, keeping the archive's
        /// folders and replacing files of the same name. Throws when the file is no archive of a
        /// known kind or cannot be read.
        /// </summary>
        public void DoUnZip(string archivePath, string outputDirectory)
        {
            using (IArchive archive = ArchiveFactory.OpenArchive(archivePath))
            {
                archive.WriteToDirectory(outputDirectory, new ExtractionOptions { ExtractFullPath = true, Overwrite = true });
            }
        }
    }
}
