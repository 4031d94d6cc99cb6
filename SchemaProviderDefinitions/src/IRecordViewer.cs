/*
 * Declares what a record viewer exposes: the record's raw text and identity, a control to display
 * it, schema and server details, and its distribution options.
 */
using System.Windows.Controls;
using LANVARIO.Ogc.Ows;
using System.Collections.Generic;

namespace SchemaProviderDefinitions
{
  /// <summary>
  /// Provides a custom user interface for one particular XML Schema
  /// </summary>
  public interface IRecordViewer
  {
    string               RawValue      { get; }
    bool                 IsEditable    { get; }
    UserControl          UserControl   { get; }
    ICatalogServer       CatalogServer { get; set; }
    string               ID            { get;  }
    BoundingBox          BoundingBox   { get;  }
    string               OutputSchema  { get; }
    string               DetailOutputSchema { get; set; }
    string               ViewName      { get; }
    ISchemaInfo          SchemaInfo    { get; set; }

    /// <summary>
    /// Exposed as an enumerator, so callers step through it with MoveNext rather than counting or
    /// indexing it.
    /// </summary>
    IEnumerator<IDistributionInfo> DistributionOptions { get; }
  }
}
