using System.Collections.ObjectModel;
using System.Xml;
using LANVARIO.Ogc.Ows.Client;

namespace SchemaProviderDefinitions
{
  /// <summary>
  /// User interface of available search semantics that are then bound to
  /// <see cref="ISearchSemanticsDefinition"/> instances for capabilities checking and query building.
  /// <para>Search semantics are specified as XPath expressions that can be used to flexibly search on a per XML
  /// schema basis. They also support arbitrary namespaces for support of custom XML schemas not known to the Catalog
  /// Browser.</para>
  /// </summary>
  public interface ISearchSemanticsDefinition
  {
    #region Public Properties

    /// <summary>
    /// Gets the <see cref="XmlNamespaceManager"/> holding the namespaces used by the XPath expressions.
    /// </summary>
    XmlNamespaceManager Namespaces { get; }

    /// <summary>
    /// Gets an <see cref="ObjectModel.ReadOnlyCollection&lt;T>"/> of XPath expressions
    /// whose results can be used for the abstract search semantic.
    /// </summary>
    ReadOnlyCollection<string> Abstract { get; }

    /// <summary>
    /// Gets an <see cref="ObjectModel.ReadOnlyCollection&lt;T>"/> of XPath expressions
    /// whose results can be used for the creation date search semantic.
    /// </summary>
    ReadOnlyCollection<string> CreationDate { get; }

    /// <summary>
    /// Gets an <see cref="ObjectModel.ReadOnlyCollection&lt;T>"/> of XPath expressions
    /// whose results can be used for the general date search semantic.
    /// </summary>
    ReadOnlyCollection<string> GeneralDate { get; }

    /// <summary>
    /// Gets an <see cref="ObjectModel.ReadOnlyCollection&lt;T>"/> of XPath expressions
    /// whose results can be used for the keyword search semantic.
    /// </summary>
    ReadOnlyCollection<string> Keyword { get; }

    /// <summary>
    /// Gets an <see cref="ObjectModel.ReadOnlyCollection&lt;T>"/> of XPath expressions
    /// whose results can be used for the modification date search semantic.
    /// </summary>
    ReadOnlyCollection<string> ModifiedDate { get; }

    /// <summary>
    /// Gets an <see cref="ObjectModel.ReadOnlyCollection&lt;T>"/> of XPath expressions
    /// whose results can be used for the publication date search semantic.
    /// </summary>
    ReadOnlyCollection<string> PublishedDate { get; }

    /// <summary>
    /// Gets an <see cref="ObjectModel.ReadOnlyCollection&lt;T>"/> of XPath expressions
    /// whose results can be used for the title search semantic.
    /// </summary>
    ReadOnlyCollection<string> Title { get; }

    #endregion

    #region Public Methods

    // This method can be called at any time once the object has been constructed.
    // It is very important for the ICatalogServer instance that users can use the browser to manage search semantics
    // at runtime to be able to take the user selections and for each ISearchSemanticDefinition, run through the user
    // selections to populate a ISearchSemanticsDictionary that is passed into this method. This latter object will
    // then be used for the actual search UI display and query building.
    /// <summary>
    /// Accepts an user interface instance and an <see cref="NamedWithValues"/> object of supported ISO queryables
    /// reported by the <see cref="ISearchSemanticDefinition"/> against a
    /// CSW instance. It is recommended to build this dictionary anew every time.
    /// </summary>
    /// <param name="semantics">The semantics.</param>
    /// <param name="supportedIsoQueryables">The supported iso queryables.</param>
    void GetSearchSemantics(ISearchSemanticsDictionary semantics, NamedWithValues supportedIsoQueryables);

    #endregion
  }
}
