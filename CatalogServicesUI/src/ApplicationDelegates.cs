/*
 * Declares the callback types and one enum through which this UI hands work to whatever code
 * supplies it: opening a distribution through a record viewer, setting a window's owner, drawing
 * bounds on a mapper window and showing an options dialog.
 */
using System.Windows;
using SchemaProviderDefinitions;
using SchemaProviderCommon;


namespace CatalogServicesUI
{
  public delegate void LaunchUrlDelegate(SchemaProviderDefinitions.IDistributionInfo info,
                                         SchemaProviderDefinitions.IRecordViewer viewer,
                                         bool saveOnly);

  public delegate void SetWindowOwnerDelegate(Window window);

  /// <summary>
  /// Draw is first, so it is the default value; each DrawBoundsOnMapDelegate call gets one of these
  /// three modes along with the bounds.
  /// </summary>
  public enum DrawBoundsType { Draw, Erase, ClearAll }
  
  public delegate void DrawBoundsOnMapDelegate(MapperWindowInfo mapper, LANVARIO.Ogc.Ows.BoundingBox bounds, 
                                               DrawBoundsType drawType);

  public delegate int DistributionOptionActionsDelegate(IDistributionInfo info);

  public delegate void ShowOptionsDialogDelegate(); 
}
