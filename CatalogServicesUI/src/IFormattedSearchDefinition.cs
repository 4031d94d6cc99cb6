/*
 * A contract for objects that can render themselves as a formatted string.
 */
namespace CatalogServicesUI
{
  public interface IFormattedSearchDefinition
  {
    string AsFormattedOutput();
  }
}
