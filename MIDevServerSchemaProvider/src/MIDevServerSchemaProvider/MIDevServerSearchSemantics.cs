/*
 * Maps search semantics to MIDev attribute names. The constructor fills text fields, then date
 * fields, then namespaces, each through overrides that call the base class's AddFieldName. Title,
 * abstract and keywords map to Title, Abstract and Subject, and both modified and general dates
 * map to Modified. Creation dates, published dates and namespaces get no mapping.
 */
using SchemaProviderDefinitions;

namespace MIDevServerSchemaProvider
{
    public class MIDevServerSearchSemantics : SearchSemanticsBase
    {
        /// <summary>
        /// All mapping happens here, so each instance returned by GetSearchSemantics is already
        /// filled.
        /// </summary>
        public MIDevServerSearchSemantics()
        {
            SetTextFields();
            SetDateFields();
            SetNamespaces();
        }

        private void SetTextFields()
        {
            SetTitleFields();
            SetAbstractFields();
            SetKeywordFields();
        }

        protected override void SetTitleFields()
        {
            // SearchSemantic.Title == AttributeName
            this.AddFieldName(SearchSemantic.Title, "Title");
        }

        protected override void SetAbstractFields()
        {
            // SearchSemantic.Abstract == AttributeName
            this.AddFieldName(SearchSemantic.Abstract, "Abstract");
        }

        protected override void SetKeywordFields()
        {
            // SearchSemantic.Keywords == AttributeName
            this.AddFieldName(SearchSemantic.Keywords, "Subject");
        }

        private void SetDateFields()
        {
            SetCreationDateFields();
            SetPublishedDateFields();
            SetModifiedDateFields();
            SetGeneralDateFields();
        }
        /// <summary>
        /// Empty, so no attribute is registered for creation dates; the general date below uses
        /// Modified instead.
        /// </summary>
        protected override void SetCreationDateFields()
        {
        }
        protected override void SetPublishedDateFields()
        {
        }
        protected override void SetModifiedDateFields()
        {
            // SearchSemantic.DocumentModifiedDate == AttributeName
            this.AddFieldName(SearchSemantic.DocumentModifiedDate, "Modified");
        }
        protected override void SetGeneralDateFields()
        {
            // SearchSemantic.CreationDateOrDocumentModifiedDate == AttributeName
            this.AddFieldName(SearchSemantic.CreationDateOrDocumentModifiedDate, "Modified");
        }

        protected override void SetNamespaces()
        {

        }

    }
}
