namespace SchemaProviderDefinitions
{
  /// <summary>
  /// A method to determine and present the user interface of available search semantics,
  /// which are passed into <see cref="ISearchSemanticsDefinition"/> objects that correspond to 
  /// specific ISO queryables.
  /// </summary>
  public interface ISearchSemanticsProvider
  {
    #region Public Properties

    /// <summary>
    /// Gets the flag that is required to be queried for activation inside
    /// an ISchemaProvider instance, which is used to determine whether search semantics support
    /// is provided in bulk by a provider when loaded. A value of <c>true</c> means the user's
    /// search semantics defined in an ISearchSemanticSchemeDefinition will be automatically enabled when
    /// the provider is loaded. A value of <c>false</c> will not automatically apply the search semantics
    /// upon loading but allow for user choice to have them applied.
    /// </summary>
    /// <value><c>true</c> to be actively used when the server is loaded; otherwise, <c>false</c>.</value>
    bool ActiveByDefault { get; }
    
    #endregion

    #region Public Methods

    /// <summary>
    /// Returns a light-weight <c>ISearchSemanticsDefinition</c> instance bound the specified <paramref name="providerSupportKey"/>.
    /// Live buffering may occur on these objects and/or their parent objects to provide superior
    /// performance.
    /// </summary>
    /// <param name="providerSupportKey">A key specific to an ISO queryable (e.g. SearchChannel) that
    /// search semantics capability can be registered for with this range of search semantics.</param>
    /// <returns></returns>
    ISearchSemanticsDefinition GetSearchSemantics(string providerSupportKey);

    #endregion
  }
}
