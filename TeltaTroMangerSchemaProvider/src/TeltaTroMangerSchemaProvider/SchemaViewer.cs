/*
 * Defines an editable record viewer on SchemaViewerBase whose RawValue getter adds nothing to the
 * base value.
 */
using SchemaProviderCommon;
using SchemaProviderDefinitions;

namespace TeltaTroMangerSchemaProvider
{
    class SchemaViewer : SchemaViewerBase
    {
        public SchemaViewer() : base()
        {
            IsEditable = true;
        }

        public override string RawValue
        {
            get
            {
                return base.RawValue;
            }
        }
    }
}
