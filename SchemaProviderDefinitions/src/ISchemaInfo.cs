namespace SchemaProviderDefinitions
{
  /// <summary>
  /// What a schema provider may know about the catalog a record comes from, handed in with the
  /// record by the Catalog Browser.
  /// </summary>
  public interface ISchemaInfo
  {
    /// <summary>
    /// <c>true</c> when the catalog is a library service catalog.
    /// </summary>
    bool IsLibraryServiceCatalog { get; }

    /// <summary>
    /// The profile the catalog serves, or <c>null</c> when unknown.
    /// </summary>
    string ProfileID { get; }

    /// <summary>
    /// The product version of the catalog, or <c>null</c> when unknown.
    /// </summary>
    string ProductVersion { get; }
  }
}
