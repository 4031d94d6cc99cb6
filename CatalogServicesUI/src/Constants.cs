/*
 * Holds shared constants: a servers XML file name and a folder preference code.
 */
namespace CatalogServicesUI
{
  static class Constants
  {
    public const string ServersXmlFileName = "MICSWServers.xml";
    public const int FOLDER_MI_PREFERENCE = -3;
  }
}
