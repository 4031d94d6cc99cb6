using System;
using System.Linq;
using SchemaProviderDefinitions;

namespace CswRecordSchemaProvider
{
    /// <summary>
    /// CswSchemaSearchDefinitionImpl implements the search semantics provider, detailing information previously found in multiple methods in the ISchemaProvider.
    /// </summary>
    class CswSchemaSearchDefinitionImpl : ISearchSemanticsProvider
    {
        /// <summary>
        /// Whether or not this search semantic should be active by default, not active by default because the LKML semantics differ from ths CSW 2.0.2 semantics.
        /// </summary>
        public bool ActiveByDefault { get { return false; } }

        /// <summary>
        /// Get the search semantics details for this SchemaProvider.
        /// </summary>
        /// <param name="providerSupportKey">The SearchSemanticsProvider inside the SearchSemanticsCollection that has this key will activate its definition</param>
        public ISearchSemanticsDefinition GetSearchSemantics(string providerSupportKey)
        {
            // While ActiveByDefault is false, semantics are returned only for the key
            // "csw:record", in any letter case. Any other key gets null.
            if (!(ActiveByDefault == false && string.Compare(providerSupportKey, "csw:record", StringComparison.InvariantCultureIgnoreCase) != 0))
                return new CswSearchSemantics();

            return null;
        }
    }
}
