/*
 * Registers a .shp file as a .Tab table through the interop helper, then passes that table on as a
 * new launch item. CanLaunch selects files by extension, ignoring case. Launch reads the session
 * coordinate system and character set, builds a default table path in the preference folder, and
 * asks the user before reusing a table that already exists there. It returns a one-item list
 * holding the table path, or null if the user cancels.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SchemaProviderDefinitions;
using System.Data;
using System.Windows;
using TeltaTro.MelsaNex.Interop;
using System.IO;
using System.Windows.Forms;
using System.ComponentModel.Design.Serialization;


namespace LANVARIO.MelsaNex
{
    public class EsriShapeFileLauncher : IFileLauncher
    {

        #region IFileLauncher Members

        public bool CanLaunch(FileLaunchInfo info)
        {
            // Only the final extension is checked, so "Roads.SHP" matches but "roads.shp.zip" does
            // not.
            return info.FileInfo.Extension.Equals(".shp", StringComparison.InvariantCultureIgnoreCase);
        }

        /// <summary>
        /// Every registration below uses the same character set and coordinate system. The ref
        /// tableName is never assigned in this method, so it reaches the caller unchanged.
        /// </summary>
        public List<FileLaunchInfo> Launch(FileLaunchInfo info, ref string tableName)
        {
            string displayCoordSys = InteropHelper.GetSessionCoordSys();

            if (displayCoordSys == null)
            {
                // Used when the session reports no coordinate system.
                displayCoordSys = "CoordSys Earth Projection 1, 104";
            }

            string savePath = InteropHelper.GetPreferencePath(0);

            // The preference path is concatenated without a separator, so it must end with one.
            // Example: "Roads.SHP" becomes "roads.Tab".
            string tableToSearch = String.Format("{0}{1}", savePath, info.FileInfo.Name.ToLower().Replace(".shp", ".Tab"));

            string charSet = InteropHelper.GetCharSet();

            // The existence check is made only on the default path; a path chosen in the save
            // dialog is not checked again here.
            if (File.Exists(tableToSearch))
            {
                var dialogMessage = String.Format(ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.IsFileExists"),
                    tableToSearch);
                if (System.Windows.Forms.MessageBox.Show(dialogMessage,
                    ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.MessageBox.FileAlreadyExists"), MessageBoxButtons.YesNo, MessageBoxIcon.Exclamation) == DialogResult.Yes)
                {
                    // Yes overwrites: the shapefile is registered again to the existing table
                    // path.
                    InteropHelper.RegisterESRIShapeFile(info.FileInfo.FullName, charSet, displayCoordSys, tableToSearch);
                }
                else
                {
                    // Answering No lets the user choose another target, with the dialog starting
                    // in the same preference folder.
                    SaveFileDialog saveDialog = new SaveFileDialog();
                    saveDialog.DefaultExt = ".Tab";
                    saveDialog.InitialDirectory = savePath;
                    saveDialog.Title = ResourceManager.GetString("LANVARIO.MelsaNex.MetadataManager.Dialog.Title.SaveShapeFileAsTabFile");
                    // If the dialog is cancelled, nothing is registered or opened.
                    if (saveDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                    {
                        // The chosen name replaces the default path, so the returned launch item
                        // points at the table that was actually registered.
                        tableToSearch = saveDialog.FileName;
                        InteropHelper.RegisterESRIShapeFile(info.FileInfo.FullName, charSet, displayCoordSys, tableToSearch);
                    }
                    else
                    {
                        // Null, unlike the one-item list, tells the caller that nothing was
                        // registered and there is nothing further to open.
                        return null;
                    }
                }
            }
            else
            {
                InteropHelper.RegisterESRIShapeFile(info.FileInfo.FullName, charSet, displayCoordSys, tableToSearch);
            }
            // The table launcher opens the registered table and gives its name for the record link.
            List<FileLaunchInfo> rtnLaunchInfo = new List<FileLaunchInfo>();
            rtnLaunchInfo.Add(new FileLaunchInfo(new FileInfo(tableToSearch)));
            return rtnLaunchInfo;

        }

        #endregion
    }
}
