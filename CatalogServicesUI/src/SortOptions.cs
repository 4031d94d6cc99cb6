/*
 * Lists the sort choices; None is first, so it is the default value.
 */
namespace CatalogServicesUI
{
  public enum SortOptions { None, Identifier, Title, Abstract, Modified };
}
