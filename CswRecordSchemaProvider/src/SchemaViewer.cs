/*
 * Concrete viewer type that adds nothing to SchemaProviderCommon.SchemaViewerBase.
 */
using System.Windows.Controls;
using SchemaProviderDefinitions;

namespace CswRecordSchemaProvider
{
    class SchemaViewer : SchemaProviderCommon.SchemaViewerBase
    {
    }

}
