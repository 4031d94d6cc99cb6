/*
 * Opens a .tab table in the host application by sending it command strings, optionally under a
 * cleaned-up alias, and then maps the table according to the modifier keys held. With neither Ctrl
 * nor Shift held, the table opens with View Automatic. Shift adds a Map From command, and Ctrl
 * adds the table as a layer to the front map window. Launch hands back the opened table's name
 * through the ref parameter and returns null.
 */
using System;
using System.Collections.Generic;
using TeltaTro.MelsaNex.Interop;
using System.Windows.Input;
using System.Windows;

namespace LANVARIO.MelsaNex
{
    public class TeltaTroTabFileLauncher : IFileLauncher
    {
        public const string TABLE_ALIAS_PARAM = "TableAlias";

        #region IFileLauncher Members

        public bool CanLaunch(FileLaunchInfo info)
        {
           return info.FileInfo.Extension.Equals(".tab", StringComparison.InvariantCultureIgnoreCase);
        }

        public List<FileLaunchInfo> Launch(FileLaunchInfo info, ref string tableName)
        {
				 string alias = info.GetParam(TABLE_ALIAS_PARAM) as string;
				 bool ctrlDn = false;
				 bool shftDn = false;
				 try
				 {
					 ReadModifierKeys(out ctrlDn, out shftDn);
				 }
				 catch (Exception)
				 {
					 // A runtime without WPF has no keyboard state: no modifier is held.
				 }
				 bool auto = !shftDn && !ctrlDn;
						
				 string viewCluz = "";
				 if(auto)
				 {
					 viewCluz = " View Automatic" ;
				 }
				if (string.IsNullOrEmpty(alias))
				{
					InteropServices.TeltaTroApplication.Do("Open Table \"" + info.FileInfo.FullName + "\"" + viewCluz);
				}
				else
				{

					alias = FixTableAlias(alias);
					InteropServices.TeltaTroApplication.Do("Open Table \"" + info.FileInfo.FullName + "\" As \"" + alias + "\"" + viewCluz);
				}
				// A null name from index 0 leads to one more open without the alias. The second
				// name is returned even if it is still null.
				tableName = InteropHelper.GetTableInfoName(0);
				if (tableName == null)
				{
					InteropServices.TeltaTroApplication.Do("Open Table \"" + info.FileInfo.FullName + "\"" + viewCluz);
					tableName = InteropHelper.GetTableInfoName(0);
				}
				// Shift and Ctrl can both be held, and then both commands run, Map From first.
				if (shftDn)
				{
					InteropServices.TeltaTroApplication.Do("Map From \"" + tableName + "\" ");
				}

				if (ctrlDn)
				{
					InteropServices.TeltaTroApplication.Do("Add Map Window FrontWindow() Auto Layer \"" + tableName + "\" ");
				}

				return null;
        }

        /// <summary>
        /// Kept apart from Launch so that tables open on a runtime without WPF.
        /// </summary>
        static void ReadModifierKeys(out bool ctrlDn, out bool shftDn)
        {
            ctrlDn = Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl);
            shftDn = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);
        }

        /// <summary>
        /// Trims and upper-cases the alias, keeps digits, underscores and A-Z, turns every other
        /// character into '_', and puts '_' in front when the first character is a digit. For
        /// example, " 2nd road-map " becomes "_2ND_ROAD_MAP". Letters outside A-Z that survive
        /// ToUpper also become '_'.
        /// </summary>
        string FixTableAlias(string origAlias)
        {
            string retVal = "";
            origAlias = origAlias.Trim(); // remove leading and trailing whitespace
            origAlias = origAlias.ToUpper(); // upper case is required for *.tabs
            for (int i = 0; i < origAlias.Length; i++)
            {
                char c = origAlias[i];
                if (((c >= '0') && (c <= '9')))
                {
                    if (i == 0)
                        retVal += '_';
                    retVal += c;
                }
                else if (c == '_' || (c >= 'A' && c <= 'Z'))
                {
                    retVal += c;
                }
                else
                {
                    retVal += '_';
                }
            }

            return retVal;
        }

        #endregion
    }              
}
