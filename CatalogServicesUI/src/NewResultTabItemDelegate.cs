/*
 * Declares a factory signature that takes no arguments and returns a new ResultsTabItem.
 */
namespace CatalogServicesUI
{
  public delegate ResultsTabItem NewResultTabItemDelegate();
}
