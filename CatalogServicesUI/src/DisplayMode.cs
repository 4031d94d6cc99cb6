namespace CatalogServicesUI
{
  /// <summary>
  /// Wide is first, so it is the default value of the enum. TwoPanel and SinglePanel are
  /// MetadataManager's names for the same two layouts.
  /// </summary>
  public enum DisplayMode {Wide, Narrow, TwoPanel = Wide, SinglePanel = Narrow};
}
