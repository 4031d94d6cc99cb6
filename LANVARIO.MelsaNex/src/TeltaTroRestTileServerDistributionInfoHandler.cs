/*
 * Turns a tile-server URL into MapBasicTileParams for a level, row and column tile layer.
 * CanHandle accepts any URL that contains "/tile.". GetMapBasicTileParams rewrites the path into a
 * template with {LEVEL}, {ROW} and {COL} placeholders and builds parameters from the defaults.
 * MergeInMapDescriptionSettings then downloads the map's description.json and overrides the level
 * count, tile size, coordinate system and bounds with whatever it finds there. Any error while
 * downloading or parsing is written to debug output, and the defaults, plus anything merged before
 * the error, are kept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SchemaProviderDefinitions;
using TeltaTro.MelsaNex.Interop;
using System.Windows;
using System.Windows.Threading;
using System.Net;
using System.Diagnostics;
using System.Text.RegularExpressions;
using CatalogServicesUI;

namespace LANVARIO.MelsaNex
{
    internal class TeltaTroRestTileServerDistributionInfoHandler : AbstractTileServerDistributionInfoHandler
    {
        private const ushort DEFAULT_MAX_LEVEL = 20;
        private const ushort DEFAULT_HEIGHT = 256;
        private const string DEFAULT_COORDSYS = "epsg:3857";
        /// <summary>
        /// ParseBoundsFromJson fills this as Bounds(minX,minY) (maxX,maxY), and IsValidBoundsString
        /// checks the result.
        /// </summary>
        private const string BOUNDS_FORMAT = "Bounds({0},{1}) ({2},{3})";

        public override bool CanHandle(IDistributionInfo info)
        {
            return info.Url.Contains("/tile.");
        }

        public override MapBasicTileParams GetMapBasicTileParams(IDistributionInfo info)
        {
            string tableName = info.Name;
            string descriptionUrl = null;

            StringBuilder sb = new StringBuilder();
            string url = info.Url;

            // Segments are read from the end: the last is the tile file, the one before it row and
            // column, before that the level, and before that the map name. For example,
            // .../maps/World/5/3:4/tile.png becomes .../maps/World/{LEVEL}/{ROW}:{COL}/tile.png
            // with start tile One and description URL .../maps/World/description.json.
            string[] arr = url.Split('/');
            MapBasicTileParams.StartTileNum startTileNum = MapBasicTileParams.StartTileNum.Zero;
            for (int i=0; i<arr.Length; i++)
            {
                if (i != 0)
                {
                    sb.Append('/');
                }
                if (i == arr.Length - 2)
                {
                    // this should be the row/col section.  If it contains a ':' between them, it should be using 1 as the starting val.
                    if (arr[i].Contains(":"))
                    {
                        sb.Append("{ROW}:{COL}");
                        startTileNum = MapBasicTileParams.StartTileNum.One;
                    }
                    else
                    {
                        // Without a ':' the template always uses ';' as the separator, whatever
                        // character the original row and column segment used.
                        sb.Append("{ROW};{COL}");
                        startTileNum = MapBasicTileParams.StartTileNum.Zero;
                    }

                }
                else if (i == arr.Length - 3)
                {
                    //this should be the LEVEL section
                    sb.Append("{LEVEL}");
                }
                else
                {
                    sb.Append(arr[i]);
                }
                // This check comes after appending so that the map-name segment is already in sb.
                // A URL with fewer than four segments leaves descriptionUrl null, and the download
                // in the merge then throws into its catch.
                if (i == arr.Length - 4)
                {
                    // the map description should be at this section, so calculate a url to it.  "description.json"
                    descriptionUrl = sb.ToString() + "/description.json";
                    if (tableName == null)
                    {
                        tableName = arr[i];
                    }
                }
            }
            MapBasicTileParams tileParams =
                new MapBasicTileParams(tableName, MapBasicTileParams.TileType.LevelRowColumn, sb.ToString(), startTileNum, DEFAULT_MAX_LEVEL,
                DEFAULT_HEIGHT, InteropHelper.GetCoordSysFromEPSG(DEFAULT_COORDSYS));
            // tileParams is passed by ref so that the changes made by the merge reach the value
            // returned here.
            MergeInMapDescriptionSettings(descriptionUrl, ref tileParams);
            return tileParams;
        }

        private void MergeInMapDescriptionSettings(string urlToFetchDescription, ref MapBasicTileParams tileParams)
        {
            try
            {
                string teltaTroDescription;
                using (WebClient client = new WebClient())
                    teltaTroDescription = client.DownloadString(urlToFetchDescription);
                // remove variable name and wrapping "{}"
                // start at "Response" to skip over variable name
                // this will fail if the variable name is changed
                int start = teltaTroDescription.IndexOf("Response");
                int firstBracket;
                if (start != -1)
                {
                    // With a Response marker, the text after the first '{' that follows it is kept
                    // and the last two characters are dropped, so "Response{a:1};" becomes "a:1".
                    // Without the marker, the text after the first '{' is kept and the last
                    // character is dropped, so "{a:1}" becomes "a:1".
                    firstBracket = teltaTroDescription.IndexOf('{', start);
                    teltaTroDescription = teltaTroDescription.Substring(firstBracket + 1, teltaTroDescription.Length - firstBracket - 3);
                }
                else
                {
                    firstBracket = teltaTroDescription.IndexOf('{', 0);
                    teltaTroDescription = teltaTroDescription.Substring(firstBracket + 1, teltaTroDescription.Length - firstBracket - 2);
                }

                // remove whitespace and quotes
                teltaTroDescription = teltaTroDescription.Trim().Replace("\"", "");

                // loop through each json name and value pair.
                // os[0] is always going to be the json property name, os[1] the value, and os[2] will only be present if this is
                // the coordsys
                string[] items = teltaTroDescription.Split(',');
                ushort number;
                foreach (string item in items)
                {
                    string[] os = item.Split(':');
                    string name = os[0].Trim();
                    if (name.Equals("numberOfLevels", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // A value that is no UInt16 (negative, over 65535) is skipped; the other
                        // keys and the bounds are still read.
                        if (UInt16.TryParse(os[1].Trim(), out number)) tileParams.MaxLevel = number;
                    }
                    else if (name.Equals("coordSys", StringComparison.InvariantCultureIgnoreCase))
                    {
                        // Only an epsg-style value is applied, with os[2] as the code after the
                        // second colon. Any other coordSys form keeps the current value.
                        if (os[1].Trim().Equals("epsg", StringComparison.InvariantCultureIgnoreCase))
                        {
                            tileParams.CoordSys = InteropHelper.GetCoordSysFromEPSG("epsg:" + os[2].Trim());
                        }
                    }
                    else if (name.Equals("tileWidth", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (UInt16.TryParse(os[1].Trim(), out number)) tileParams.Width = number;
                    }
                    else if (name.Equals("tileHeight", StringComparison.InvariantCultureIgnoreCase))
                    {
                        if (UInt16.TryParse(os[1].Trim(), out number)) tileParams.Height = number;
                    }
                }
                // Bounds are applied after the loop, so they go into whichever coordinate system
                // string is current, either the default or the one taken from coordSys.
                string bounds = ParseBoundsFromJson(teltaTroDescription);
                ReplaceBoundsString(bounds, ref tileParams);
            }
            catch (Exception ex)
            {
                Debug.WriteLine(ex.ToString());
            }
        }

        private string ParseBoundsFromJson(string mapDescription)
        {
            //initialize bounds with default value in case no bounds are available in mapDescription
            string bounds = string.Empty;

            string pattern = @"bounds[\s\n\r]*:[\s\n\r]*\{[\s\n\r]*(.*)[\s\n\r]*\}";
            // When no bounds entry matches, Groups[1].Value is empty and all four fields stay
            // empty, and IsValidBoundsString then rejects the result.
            Match m = Regex.Match(mapDescription, pattern);
            Group g = m.Groups[1];
            string boundsJson = g.Value;
            string minX = string.Empty;
            string minY = string.Empty;
            string maxX = string.Empty;
            string maxY = string.Empty;

            // Keys match without regard to case, and a repeated key keeps its last value. For
            // example, "minX:-10,minY:-5,maxX:10,maxY:5" yields "Bounds(-10,-5) (10,5)".
            foreach (string item in boundsJson.Split(','))
            {
                string[] os = item.Split(':');
                string bound = os[0].Trim();
                if (bound.Equals("minX", StringComparison.InvariantCultureIgnoreCase))
                {
                    minX = os[1].Trim();
                }
                else if (bound.Equals("minY", StringComparison.InvariantCultureIgnoreCase))
                {
                    minY = os[1].Trim();
                }
                else if (bound.Equals("maxX", StringComparison.InvariantCultureIgnoreCase))
                {
                    maxX = os[1].Trim();
                }
                else if (bound.Equals("maxY", StringComparison.InvariantCultureIgnoreCase))
                {
                    maxY = os[1].Trim();
                }
            }

            bounds = string.Format(BOUNDS_FORMAT, minX, minY, maxX, maxY);

            return bounds;
        }

        private void ReplaceBoundsString(string bounds, ref MapBasicTileParams tileParams)
        {
            string currentParamCoordSys = tileParams.CoordSys;

            // Only a coordinate system string that already contains Bounds is changed, and
            // everything from the first Bounds to the end is replaced. For example, "P Bounds
            // (0,0) (1,1)" becomes "P Bounds(-10,-5) (10,5)".
            if (currentParamCoordSys.Contains("Bounds") && IsValidBoundsString(bounds))
            {
                int paramsCoordSysLength = currentParamCoordSys.Length;
                int indexOfBoundsInString = currentParamCoordSys.IndexOf("Bounds");

                currentParamCoordSys = currentParamCoordSys.Remove(indexOfBoundsInString, paramsCoordSysLength - indexOfBoundsInString);
                currentParamCoordSys += bounds;
                tileParams.CoordSys = currentParamCoordSys;
            }
        }

        private bool IsValidBoundsString(string bounds)
        {
            // Checks only the shape: "Bounds" followed by two parenthesised comma pairs, each
            // field filled, so the empty fields of missing keys do not pass.
            string pattern = @"Bounds\s*\(\s*[^,()\s]+\s*,\s*[^,()\s]+\s*\)\s*\(\s*[^,()\s]+\s*,\s*[^,()\s]+\s*\)";
            return Regex.IsMatch(bounds, pattern);
        }
    }
}
