/*
 * A contract for a results item that exposes two toolbars, its view panel and a background brush
 * that can be set.
 */
using System.Windows.Controls;
using System.Windows.Media;

namespace CatalogServicesUI
{
  public interface IResultsItem 
  {
    ViewBoundsOnMap ViewBoundsToolBar { get; }
    ActionsOnRecord ActionsOnRecordToolBar { get; }
    Panel ViewPanel { get; }
    Brush Background { get; set; }
  }
}
