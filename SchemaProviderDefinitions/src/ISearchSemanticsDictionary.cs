using System.Collections;
using System.Collections.Generic;
using System.Xml;

namespace SchemaProviderDefinitions
{
  /// <summary>
  /// The kinds of search semantics expected by the Catalog Browser. This is an
  /// abstraction upon the semantics as exposed by the Catalog Service for the Web,
  /// which does not provide for a component for each semantic, unfortunately.
  /// <para>Dates are only one component of the whole Catalog Browser search user interface, and a user will even be able to associate
  /// one XPath with more than one datetime semantic.</para>
  /// </summary>
  public enum SearchSemantic
  {
    /// <summary>
    /// No kind specified
    /// </summary>
    None,
    /// <summary>
    /// The search semantic for the title of a record.
    /// </summary>
    Title,
    /// <summary>
    /// The search semantic for the summary of a record.
    /// <para>While ISO uses the term "Abstract" vs. Title as "Summary", we use the same term
    /// here to stay native to ISO semantics.</para>
    /// </summary>
    Abstract,
    /// <summary>
    /// The search semantic for the freeform keyword list of a record.
    /// </summary>
    Keyword,
    /// <summary>
    /// The search semantic for the creation date of a record.
    /// </summary>
    CreationDate,
    /// <summary>
    /// The search semantic for the modification date of a record.
    /// </summary>
    ModifiedDate,
    /// <summary>
    /// The search semantic for the publication date of a record.
    /// </summary>
    PublishedDate,
    /// <summary>
    /// The search semantic for a date of a record that is not of the other temporal types.
    /// </summary>
    Date,

    // Other spellings of the same semantics, used by the providers.
    Keywords = Keyword,
    Modified = ModifiedDate,
    ModificationDate = ModifiedDate,
    DocumentModifiedDate = ModifiedDate,
    PublicationDate = PublishedDate,
    GeneralDate = Date,
    CreationDateOrDocumentModifiedDate = Date
  }

  /// <summary>
  /// User interface of available search semantics. Instances of this class are built by supplying 
  /// an <see cref="ISearchSemanticsProvider.GetSearchSemantics"/> method
  /// with an instance of this interface. 
  /// <para>The order in which search semantics are added must be
  /// preserved by the storage.  </para>
  /// <para>It is intended that this object have
  /// as little particulars to it as possible about how text or xml namespaces are stored. Methods that
  /// enumerate should always return in a predictable order. Terminology used should be suitable for public
  /// use pertaining to an application such as this. Implementations of this interface will not always be
  /// able to directly inherit from Dictionary in order to support in-code per-semantic constraints. Users of
  /// this interface should not have access to the implementation, just the interface itself.</para>
  /// </summary>
  /// <seealso cref="Dictionary&lt;SearchSemantic, List&lt;string>> " />
  public interface ISearchSemanticsDictionary : IDictionary<SearchSemantic, List<string>>
  {
    /// <summary>
    /// Initializes this instance with all the possible entries. As a result,
    /// it is safe for the instance to index into it e.g. with
    /// <c>myList[SearchSemantic.Title].Add("xpath");</c>.
    /// </summary>
    void Initialize();

    /// <summary>
    /// Returns an enumerator that returns tuples pairing an <see cref="SearchSemantic"/> value 
    /// with an <see cref="XPathExpression"/>, which according
    /// to settings generated from the application's user interface, represent the date search semantic.
    /// </summary>
    /// <returns></returns>
    IEnumerator DateSearchSemantics();
    /// <summary>
    /// Returns an enumerator that returns tuples pairing an <see cref="SearchSemantic"/> value 
    /// with an <see cref="XPathExpression"/>, which according
    /// to settings generated from the application's user interface, represent text search semantics.
    /// </summary>
    /// <returns></returns>
    IEnumerator TextSearchSemantics();

    /// <summary>
    /// Gets an instance of the <see cref="XmlNamespaceManager"/> class populates
    /// with the non-default namespaces to be used for all ISearchSemanticDefinition XPath expressions.
    /// </summary>
    XmlNamespaceManager Namespaces { get; }
  }
}
