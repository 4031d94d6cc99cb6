using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;

namespace LANVARIO.MelsaNex
{
    public static class FileUtilities
    {
        /// <summary>
        /// Entries are lower case with a leading dot, so callers must compare extensions in that
        /// form. The list reference is readonly, but its contents can still change.
        /// </summary>
        public static readonly List<string> SUPPORTED_ARCHIVE_EXTENSIONS = null;

        static FileUtilities()
        {
            SUPPORTED_ARCHIVE_EXTENSIONS = new List<string>();
            SUPPORTED_ARCHIVE_EXTENSIONS.Add(".gz");
            SUPPORTED_ARCHIVE_EXTENSIONS.Add(".zip");
            SUPPORTED_ARCHIVE_EXTENSIONS.Add(".tar");
            SUPPORTED_ARCHIVE_EXTENSIONS.Add(".rar");
            SUPPORTED_ARCHIVE_EXTENSIONS.Add(".7z");
        }


        /// <summary>
        /// Gets a new filename guaranteed to be unique in the temporary directory.
        /// </summary>
        public static string GetTempFilePathWithExtension(String extension)
        {
            Guid guid = Guid.NewGuid();
            string guidAsStr = guid.ToString();
            // The default Guid format has no braces; this strip applies only if braces are
            // present.
            if (guidAsStr.Contains("{"))
            {
                guidAsStr = guidAsStr.Substring(1, guidAsStr.Length - 2);
            }
            // Produces 32 hex characters, e.g. "3f2504e04f8911d39a0c0305e82c3301" plus the
            // extension.
            guidAsStr = guidAsStr.Replace("-", "");
            return Path.Combine(Path.GetTempPath(), guidAsStr + extension);

        }



        public static string GetMelsaNexTempFilePathWithoutExtension()
        {
            //MelsaNex has a nasty habit of stripping off some characters from the 
            //end of temp file names so the ".tab" file doesn't get stripped off
            string rtn = InteropHelper.GetTemporaryFileName();
            // Always drops the last four characters, so a name shorter than four characters throws
            // ArgumentOutOfRangeException.
            rtn = rtn.Substring(0, rtn.Length - 4);
            return rtn;
        }
    }
}
