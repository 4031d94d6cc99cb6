/*
 * Contract DistributionInfoHandlers queries: CanHandle tests a record, Handle returns files, plus
 * Cleanup.
 */
using System.Collections.Generic;
using SchemaProviderDefinitions;

namespace LANVARIO.MelsaNex
{
    public interface IDistributionInfoHandler
    {
        bool CanHandle(IDistributionInfo info);

        List<FileLaunchInfo> Handle(IDistributionInfo info);

        void Cleanup();
    }
}
