/*
 * A contract for moving through records one viewer at a time. Current gives the active record, and
 * SupportsNextPrev lets callers check before they call Next or Previous. Save, GetEditor and
 * Delete act on records.
 */
using System.Windows;
using SchemaProviderDefinitions;
using System.Windows.Controls;

namespace CatalogServicesUI
{
  public interface IRecordBrowser
  {
    IRecordViewer Current { get; }
    IRecordViewer CurrentAs(string outputSchema);
    bool SupportsNextPrev();
    bool Next();
    bool Previous();
    void ViewDetails();
    bool CanEditRecord();
    void Save(IRecordViewer record, string newXml);
    IRecordViewer GetEditor();
    bool Delete();
  }
}
