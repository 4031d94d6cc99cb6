/*
 * Declares a callback that hands a SearchResults object to its receiver.
 */
namespace CatalogServicesUI
{
  public delegate void GetRecordsThreadCallBackDelegate(SearchResults results);
}
