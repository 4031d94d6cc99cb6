/*
 * A contract that fills a collection passed in by the caller with catalog URLs and returns a bool.
 */
using System.Windows;
using System.Collections.ObjectModel;

namespace CatalogServicesUI
{
  public interface ILibSrvcCSWURLAccessor
  {
    bool GetCatalogURLS(ObservableCollection<string> CatalogURLS);
  }
}
