using System;
using System.Text;
using System.Text.RegularExpressions;

using TeltaTro;

using SchemaProviderDefinitions;



namespace LANVARIO.MelsaNex
{
    //
    // Handles BING tile servers
    //
    // http://tiles.virtualearth.net/tiles/r{QUADKEY}.png?g=392
    // http://ecn.t0.tiles.virtualearth.net/tiles/r{QUADKEY}.png?g=587&mkt=et-EE&shading=hill
    //
    internal class BingTileServerDistributionInfoHandler : AbstractTileServerDistributionInfoHandler
    {
        #region DEFAULT DEFINITIONS

        // Info that we haven't found a way to get from Bing yet
        private const ushort DEFAULT_MAX_LEVEL = 23;
        private const ushort DEFAULT_HEIGHT = 256;
        private const string DEFAULT_COORDSYS = "epsg:3857";

        #endregion

        #region Can Handle
        public override bool CanHandle(IDistributionInfo info)
        {
            // Check for the .../tiles/ directory or a g= param.
            return (info.Url.Contains("/tiles/") || Regex.IsMatch(info.Url, "[?&]g="));
        }
        #endregion

        #region Get MapBasicTileParams
        public override MapBasicTileParams GetMapBasicTileParams(IDistributionInfo info)
        {
            // Rewrite the tile URL into a form that MapBasic will properly interpolate,
            // replacing the quadkey of the last path segment with the {QUADKEY} token:
            /*
            http://msrmaps.com/image.ashx?quadkey={QUADKEY}&style=aerial
            http://msrmaps.com/image.ashx?style=aerial&{QUADKEY}                
            http://ecn.t0.tiles.virtualearth.net/tiles/r0{QUADKEY}.png?g=4518
            http://ecn.t0.tiles.virtualearth.net/tiles/h0{QUADKEY}.jpeg?g=4518
            http://ecn.t0.tiles.virtualearth.net/tiles/r0200010322330011.png?g=4518
            http://ecn.t3.tiles.virtualearth.net/tiles/a0270103030101212.jpeg?g=4518
            */

            string tableName = info.Name;
            StringBuilder urlWithTokens = new StringBuilder();
            // Split the URL into its path segments
            string[] urlParts = info.Url.Split('/');

            // Construct the new URL with the tokens
            for (int i = 0; i < urlParts.Length; i++)
            {
                if (i != 0)
                {
                    urlWithTokens.Append('/');
                }
                if (i == urlParts.Length - 1)
                {
                    var typeArea = urlParts[i].Split('.');
                    var tileTypeChar = typeArea[0][0];
                    urlWithTokens.Append(tileTypeChar).Append("{QUADKEY}");
                    for(var j = 1; j < typeArea.Length; j++)
                    {
                        urlWithTokens.Append('.').Append(typeArea[j]);
                    }
                }
                else
                {
                    urlWithTokens.Append(urlParts[i]);
                }
            }

            return new MapBasicTileParams(
                tableName,
                MapBasicTileParams.TileType.QuadKey,
                urlWithTokens.ToString(),
                MapBasicTileParams.StartTileNum.Zero,
                DEFAULT_MAX_LEVEL,
                DEFAULT_HEIGHT,
                "CoordSys Earth Projection 10, 157, \"m\", 0 Bounds (-20037508.343, -20037508.343) (20037508.343, 20037508.343)");
        }
        #endregion
    }
}
