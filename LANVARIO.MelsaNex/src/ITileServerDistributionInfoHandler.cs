/*
 * Adds to distribution-info handling a call that returns basic map tile parameters for a given
 * distribution info.
 */
using SchemaProviderDefinitions;

namespace LANVARIO.MelsaNex
{
    internal interface ITileServerDistributionInfoHandler : IDistributionInfoHandler
	{
		MapBasicTileParams GetMapBasicTileParams(IDistributionInfo info);
	}
}
