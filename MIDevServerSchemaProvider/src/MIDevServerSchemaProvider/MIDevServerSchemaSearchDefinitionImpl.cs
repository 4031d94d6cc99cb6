/*
 * Supplies MIDev search semantics on request: a key equal to "MIDev" in any letter case yields a
 * new MIDevServerSearchSemantics, and any other key yields null.
 */
using System;

using SchemaProviderDefinitions;

namespace MIDevServerSchemaProvider
{
    internal class MIDevServerSchemaSearchDefinitionImpl : ISearchSemanticsProvider
    {
        #region ISearchSemanticsProvider implementation

        public bool ActiveByDefault
        {
            get { return false; }
        }

        public ISearchSemanticsDefinition GetSearchSemantics(string providerSupportKey)
        {
            // ActiveByDefault is always false, so only the key comparison decides; a null key
            // compares unequal and returns null.
            if (ActiveByDefault || 
                (string.Compare(providerSupportKey, "MIDev", StringComparison.InvariantCultureIgnoreCase) == 0))
            {
                return new MIDevServerSearchSemantics();
            }
            return null;
        }

        #endregion
    }
}
