namespace CatalogServicesUI
{
  /// <summary>
  /// Wide is first, so it is the default value of the enum.
  /// </summary>
  public enum DisplayMode {Wide, Narrow};
}
