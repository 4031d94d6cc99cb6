/*
 * Builds tile server parameters for OpenStreetMap URLs by turning the last three path segments
 * into level, row and column placeholders. It uses fixed levels 0 to 18, a tile height of 256 and
 * a fixed coordinate system.
 */
using System.Text;
using LANVARIO.MelsaNex;
using SchemaProviderDefinitions;

namespace LANVARIO.MelsaNex
{
    internal class OpenStreetMapTileServerDistributionInfoHandler : AbstractTileServerDistributionInfoHandler
    {
        private const ushort DEFAULT_MIN_LEVEL = 0;
        private const ushort DEFAULT_MAX_LEVEL = 18;
        private const ushort DEFAULT_HEIGHT = 256;
        private const string DEFAULT_COORDSYS = "epsg:3857";

        public override bool CanHandle(IDistributionInfo info)
        {
            // A plain substring test on the URL, so any host containing .openstreetmap. matches.
            return info.Url.Contains(".openstreetmap.");
        }

        public override MapBasicTileParams GetMapBasicTileParams(IDistributionInfo info)
        {
            string tableName = info.Name;
          
                StringBuilder sb = new StringBuilder();
                string[] parts = info.Url.Split('/');
                for (int i = 0; i < parts.Length; i++)
                {
                    if (i != 0)
                    {
                        sb.Append('/');
                    }
                    if (i == parts.Length - 1)
                    {
                        sb.Append("{COL}.png");
                    }
                    else if (i == parts.Length - 2)
                    {
                        sb.Append("{ROW}");
                    }
                    else if (i == parts.Length - 3)
                    {
                        sb.Append("{LEVEL}");
                    }
                    else
                    {
                        sb.Append(parts[i]);
                    }
                }
            
                      MapBasicTileParams tileParams = new MapBasicTileParams(tableName,
                    MapBasicTileParams.TileType.LevelRowColumn,
                    sb.ToString(),
                      MapBasicTileParams.StartTileNum.Zero,
                    DEFAULT_MAX_LEVEL,
                    DEFAULT_HEIGHT,
                     "CoordSys Earth Projection 10, 157, \"m\", 0 Bounds (-20037508.343, -20037508.343) (20037508.343, 20037508.343)"
                     );
                // MinLevel is not a constructor argument, so it is set afterwards, which makes the
                // MinLevel clause get written.
                tileParams.MinLevel = DEFAULT_MIN_LEVEL;
            return tileParams;
        }
    }
}
