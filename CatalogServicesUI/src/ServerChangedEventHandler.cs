/*
 * Declares a handler signature that receives a single Server argument.
 */
namespace CatalogServicesUI
{
  public delegate void ServerChangedEventHandler(Server server);
}
