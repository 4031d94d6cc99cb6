#region Using Directives
using System;
#endregion

namespace SchemaProviderDefinitions
{
  /// <summary>
  /// Defines a catalog server to be used as a source of catalog schema providers
  /// </summary>
  public interface ICatalogServer
  {
    /// <summary>
    /// An alias to be used in UI elements when communicating with users
    /// </summary>
    string Alias { get; set; }

    /// <summary>
    /// If available (i.e. <c>true</c>), the Catalog Browser will query this servers for Supported
    /// ISO Queryables to report back on.
    /// </summary>
    Nullable<bool> Available { get; set; }

    /// <summary>
    /// Tells if this server entry is visible to the user when they want to manage their server list
    /// </summary>
    bool Browsable { get; set; }

    /// <summary>
    /// Reports if the referenced ICatalogServer entry is a user enterable entry or if it is meant to be a preset
    /// </summary>
    bool CanEdit { get; }

    /// <summary>
    /// The namespace the catalog server supports by default for GetRecordById requests
    /// </summary>
    string DefaultGetRecordByIDOutputSchema { get; set; }

    /// <summary>
    /// The namespace the catalog server supports by default for GetRecords requests
    /// </summary>
    string DefaultGetRecordsOutputSchema { get; set; }

    /// <summary>
    /// A free-form text explanation of the credentials presented in conjunction with the record set.
    /// </summary>
    string Description { get; set; }

    /// <summary>
    /// If populated, this is the URL to be invoked for editing records on the location specified by <c>Url</c>.
    /// </summary>
    string EditUrl { get; }

    /// <summary>
    /// The OWS version that applies to this catalog server
    /// </summary>
    string Type { get; set; }

    /// <summary>
    /// The URL to access the catalog
    /// </summary>
    string Url { get; set; }

    /// <summary>
    /// The version of ISO CSW supported by this catalog server
    /// </summary>
    string Version { get; set; }

  }
}
