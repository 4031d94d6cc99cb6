namespace SchemaProviderDefinitions
{
  /// <summary>
  /// The temporal subset of the search semantics expected by the Catalog Browser.
  /// </summary>
  public enum DateSearchSemantic
  {
    /// <summary>
    /// The search semantic for the creation date of a record.
    /// </summary>
    CreationDate = 4,
    /// <summary>
    /// The search semantic for the modification date of a record.
    /// </summary>
    ModifiedDate = 5,
    /// <summary>
    /// The search semantic for the publication date of a record.
    /// </summary>
    PublishedDate = 6,
    /// <summary>
    /// The search semantic for a date of a record that is not of the other temporal types.
    /// </summary>
    Date = 7
  }
}
