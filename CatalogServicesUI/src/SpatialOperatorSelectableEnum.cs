/*
 * Lists the selectable spatial operators; None is first, so it is the default value.
 */
namespace CatalogServicesUI
{
  public enum SpatialOperatorSelectableEnum { None, overlap, within, disjoint, other };
}
