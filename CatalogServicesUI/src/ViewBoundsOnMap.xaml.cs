using System.Windows;
using System.Windows.Controls;
using SchemaProviderDefinitions;

namespace CatalogServicesUI
{
    /// <summary>
    /// Toggle that draws a result record's bounds on the search's map window while it is checked.
    /// It is enabled only when the search used a map, a drawing delegate is set and the record has
    /// bounds.
    /// </summary>
    public partial class ViewBoundsOnMap : UserControl
    {
        private DrawBoundsOnMapDelegate _drawBoundsOnMap;
        private IRecordViewer _record;
        private bool _hasMap;

        public ViewBoundsOnMap()
        {
            InitializeComponent();
        }

        public DrawBoundsOnMapDelegate DrawBoundsOnMap
        {
            set { _drawBoundsOnMap = value; UpdateEnabled(); }
        }

        public IRecordViewer Record
        {
            set { _record = value; UpdateEnabled(); }
        }

        public bool HasMap
        {
            set { _hasMap = value; UpdateEnabled(); }
        }

        private bool CanDraw
        {
            get { return _hasMap && _drawBoundsOnMap != null && _record != null && _record.BoundingBox != null; }
        }

        private void UpdateEnabled()
        {
            buttonViewBoundsOnMap.IsEnabled = CanDraw;
        }

        // "Show all bounds" checks every item, so the handlers also see items that cannot draw.
        private void buttonViewBoundsOnMap_Checked(object sender, RoutedEventArgs e)
        {
            if (CanDraw)
            {
                _drawBoundsOnMap(null, _record.BoundingBox, DrawBoundsType.Draw);
            }
        }

        private void buttonViewBoundsOnMap_Unchecked(object sender, RoutedEventArgs e)
        {
            if (CanDraw)
            {
                _drawBoundsOnMap(null, _record.BoundingBox, DrawBoundsType.Erase);
            }
        }
    }
}
