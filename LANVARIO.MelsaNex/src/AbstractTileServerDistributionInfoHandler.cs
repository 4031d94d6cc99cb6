/*
 * Turns a distribution record into a tile server table and opens it as a map through TeltaTro
 * commands. A subclass decides whether it can take a record and supplies the tile parameters.
 * Handle then gives them a temporary file path, builds a Create Table statement from them, runs
 * it, and runs Map From on the same table name. Both commands pass the table name through the same
 * sanitizing, so the map refers to the table just created.
 */
using System.Text;
using System.Text.RegularExpressions;
using LANVARIO.MelsaNex;
using SchemaProviderDefinitions;
using System.Collections.Generic;

namespace LANVARIO.MelsaNex
{
    internal abstract class AbstractTileServerDistributionInfoHandler : ITileServerDistributionInfoHandler
    {
        #region Public Methods

        public abstract bool CanHandle(IDistributionInfo info);

        public abstract MapBasicTileParams GetMapBasicTileParams(IDistributionInfo info);

        /// <summary>
        /// Runs the table creation before the map command, since Map From needs the table to exist.
        /// Returns null instead of a list of files to launch.
        /// </summary>
        public List<FileLaunchInfo> Handle(IDistributionInfo info)
        {
            MapBasicTileParams tileParams = GetMapBasicTileParams(info);
            // Set before the statement is built, so the File clause is always written here.
            tileParams.FilePath = FileUtilities.GetMelsaNexTempFilePathWithoutExtension();
            string tablecreateStatement = BuildMapBasicCreateTableStatement(tileParams);
              TeltaTro.MelsaNex.Interop.InteropServices.TeltaTroApplication.Do(tablecreateStatement);
              TeltaTro.MelsaNex.Interop.InteropServices.TeltaTroApplication.Do(@"Map From " + SafeTableName(tileParams.TableName));
            return null;
            }
        

        public void Cleanup()
        {
        }

        #endregion

        #region Private Methods

        private string BuildMapBasicCreateTableStatement(MapBasicTileParams tileParams)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append("Create Table ").Append(SafeTableName(tileParams.TableName));
            if (tileParams.FilePath != null)
            {
                sb.Append(" File \"").Append(tileParams.FilePath).Append("\"");
            }
            sb.Append(" Type TILESERVER");
            sb.Append(" TileType \"").Append(tileParams.TileTypeValue).Append("\"");
            sb.Append(" URL \"").Append(EscapeQuotes(tileParams.UrlWithTokens)).Append("\"");
           // StartTileNumber is an enum; the cast writes its number, not its name.
           sb.Append(" StartTileNum ").Append((int)tileParams.StartTileNumber); 
                       sb.Append(" MaxLevel ").Append(tileParams.MaxLevel);
            if (tileParams.MinLevel != null)
            {
                sb.Append(" MinLevel ").Append(tileParams.MinLevel);
            }
            sb.Append(" Height ").Append(tileParams.Height);
            if (tileParams.Width != null)
            {
                sb.Append(" Width ").Append(tileParams.Width);

            }
            if (tileParams.ReadTimeout != null)
            {
                sb.Append(" ReadTimeout ").Append(tileParams.ReadTimeout);
            }
            if (tileParams.RequestTimeout != null)
            {
                sb.Append(" RequestTimeout ").Append(tileParams.RequestTimeout);
            }
            if (tileParams.AttributionText != null)
            {
                // Quoted as the URL is, so the text stays one string.
                sb.Append(" AttributionText \"").Append(EscapeQuotes(tileParams.AttributionText)).Append("\"");
            }
            sb.Append(" ").Append(tileParams.CoordSys);
            return sb.ToString();
        }

        /// <summary>
        /// Replaces every character that is not a word character with an underscore, e.g. "My
        /// Map-1" becomes "My_Map_1".
        /// </summary>
        private static string SafeTableName(string tableName)
        {
            return tableName == null ? null : Regex.Replace(tableName, @"[^\w]", "_");
        }

        /// <summary>
        /// Doubles each double quote so the value cannot end its quoted string early, e.g. a"b
        /// becomes a""b.
        /// </summary>
        private static string EscapeQuotes(string value)
        {
            return value == null ? null : value.Replace("\"", "\"\"");
        }
        #endregion
    }
}
