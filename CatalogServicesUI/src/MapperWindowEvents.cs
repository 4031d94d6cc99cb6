/*
 * Declares event handler signatures, mostly in update and retrieve pairs, for the front mapper
 * window, the mapper and selection bounding boxes, and the mapper list. The two bounding-box pairs
 * share UpdateBBoxEventArgs and RetrieveBBoxEventArgs.
 */
using System;
using System.Windows;
using LANVARIO.Ogc.Ows;

namespace CatalogServicesUI {
  public delegate void MapperWindowClosedEventHandler(Object source, MapperWindowClosedEventArgs eventArgs);

  /// <summary>
  /// Uses MapperWindowClosedEventArgs rather than its own args type; the retrieve handler that
  /// pairs with it takes plain EventArgs.
  /// </summary>
  public delegate void UpdateFrontWindowEventHandler(Object source, MapperWindowClosedEventArgs eventArgs);
  public delegate void RetrieveFrontWindowEventHandler(Object source, EventArgs eventArgs);

  public delegate void UpdateMapperBBoxEventHandler(Object source, UpdateBBoxEventArgs eventArgs);
  public delegate void RetrieveMapperBBoxEventHandler(Object source, RetrieveBBoxEventArgs eventArgs);
  /// <summary>
  /// Takes RetrieveBBoxEventArgs, the same args type the bounding-box retrieve handlers use.
  /// </summary>
  public delegate void SetMapperWindowAsFrontEventHandler(Object source, RetrieveBBoxEventArgs eventArgs);

  public delegate void UpdateSelectionBBoxEventHandler(Object source, UpdateBBoxEventArgs eventArgs);
  public delegate void RetrieveSelectionBBoxEventHandler(Object source, RetrieveBBoxEventArgs eventArgs);

  public delegate void UpdateMapperListEventHandler(Object source, UpdateMapperListEventArgs eventArgs);
  public delegate void RetrieveMapperListEventHandler(Object source, RetrieveMapperListEventArgs eventArgs);
}
