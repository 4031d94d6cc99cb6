using SchemaProviderDefinitions;

namespace CswRecordSchemaProvider
{
    /// <summary>
    /// Search field names for CSW records. The dc and dct prefixes in them resolve through the
    /// namespaces set in SetNamespaces.
    /// </summary>
    public class CswSearchSemantics : SearchSemanticsBase
    {
        public CswSearchSemantics()
            : base()
        {
            SetTextFields();
            SetDateFields();
            // Creation, published and general dates get no fields, so only the modified date is
            // searchable.
            SetNamespaces();
        }

        #region SetTextFields
        private void SetTextFields()
        {
            SetTitleFields();
            SetAbstractFields();
            SetKeywordFields();
        }

        /// <summary>
        /// Seed title fields where they will be looked.
        /// </summary>
        protected override void SetTitleFields()
        {
            AddFieldName(SearchSemantic.Title, "dc:title");
        }

        /// <summary>
        /// Seed abstract fields where they will be looked.
        /// </summary>
        protected override void SetAbstractFields()
        {
            AddFieldName(SearchSemantic.Abstract, "dct:abstract");
        }

        /// <summary>
        /// Seed keyword fields where they will be looked.
        /// </summary>
        protected override void SetKeywordFields()
        {
            AddFieldName(SearchSemantic.Keyword, "dc:subject");
        }
        #endregion

        #region SetDateFields
        /// <summary>
        /// Seed date fields where they will be looked.
        /// </summary>
        private void SetDateFields()
        {
            SetCreationDateFields();
            SetPublishedDateFields();
            SetModifiedDateFields();
            SetGeneralDateFields();
        }

        /// <summary>
        /// Seed creation date fields where they will be looked.
        /// </summary>
        protected override void SetCreationDateFields()
        {
            
        }

        /// <summary>
        /// Seed published date fields where they will be looked.
        /// </summary>
        protected override void SetPublishedDateFields()
        {
            
        }
        
        /// <summary>
        /// Seed modified date fields where they will be looked.
        /// </summary>
        protected override void SetModifiedDateFields()
        {
            AddFieldName(SearchSemantic.Modified, "dct:modified");
        }

        /// <summary>
        /// Seed general date fields where they will be looked.
        /// </summary>
        protected override void SetGeneralDateFields()
        {
            
        }
        #endregion

        /// <summary>
        /// Seed the namespaces and prefixes where they will be looked.
        /// </summary>
        protected override void SetNamespaces()
        {
            // A field name's prefix must be mapped here to resolve. A new prefix used in a field
            // needs a matching entry.
            _namespaces.AddNamespace("dc", "http://purl.org/dc/elements/1.1/");
            _namespaces.AddNamespace("dct", "http://purl.org/dc/terms/");
        }
    }
}
