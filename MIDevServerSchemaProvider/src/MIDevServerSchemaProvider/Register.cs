/*
 * Adds one MIDevServerSchemaSearchDefinitionImpl to the caller's provider collection, making the
 * MIDev semantics available for key lookup.
 */
using System.Collections.Generic;
using SchemaProviderDefinitions;

namespace MIDevServerSchemaProvider
{
    public static class Register
    {
        public static void AddProviders(ICollection<ISearchSemanticsProvider> list)
        {
            list.Add(
                new MIDevServerSchemaSearchDefinitionImpl()
                );
        }
    }
}
