#region Using Directives
#endregion

namespace SchemaProviderDefinitions
{
  /// <summary>
  /// Meta data of a distribution option (e.g., a KML link, a PDF download, or a Web Service)
  /// </summary>
  public interface IDistributionInfo
  {
    /// <summary>
    /// The URL of the distribution option
    /// </summary>
    string Url { get; }

    /// <summary>
    /// The protocol of how this distribution option should be invoked (e.g., http)
    /// </summary>
    string Protocol { get; }

    /// <summary>
    /// A name for this distribution option, (e.g., "PDF")
    /// </summary>
    string Name { get; }

    /// <summary>
    /// A descriptional text about this distribution option
    /// </summary>
    string Description { get; }
  }
}
