/*
 * Registers this assembly's providers by adding one schema viewer provider to the caller's
 * collection and no search semantics providers.
 */
using System.Collections;
using System.Collections.Generic;
using SchemaProviderDefinitions;


namespace TeltaTroMangerSchemaProvider
{
    public static class Register
    {
        public static void AddProviders(ICollection<ISchemaViewerProvider> list)
        {
            list.Add(new TeltaTroMangerSchemaProviderImpl());
        }

        public static void AddProviders(ICollection<ISearchSemanticsProvider> list)
        {
        }
    }
}
