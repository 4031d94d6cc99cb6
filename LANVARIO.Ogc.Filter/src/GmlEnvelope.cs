/*
 * Wraps a rectangle and an optional coordinate reference system name so an envelope can be written
 * wherever an IGeometryPublisher is expected. Publishing hands both to Gml3Writer.PublishEnvelope.
 */
using LANVARIO.Ogc.Filter;

namespace LANVARIO.Ogc.Filter
{
    internal class GmlEnvelope : IGeometryPublisher
    {
        DRect _drect;
        private string crs;

        public GmlEnvelope(DRect rect)
        {
            this._drect = rect;
        }

        /// <summary>
        /// The CRS is set only through this constructor or the property, and the rectangle-only
        /// constructor leaves it null.
        /// </summary>
        public GmlEnvelope(double x1, double y1, double x2, double y2, string crs)
            : this(new DRect(x1, y1, x2, y2))
        {
            CoordinateReferenceSystem = crs;
        }

        public DRect Bounds
        {
            get { return _drect; }
        }

        public string CoordinateReferenceSystem
        {
            get { return crs; }
            set { crs = value; }
        }

        #region IGeometryPublisher Members

        public void PublishGml(System.Xml.XmlWriter xmlWriter)
        {
            Gml3Writer.PublishEnvelope(xmlWriter, _drect, CoordinateReferenceSystem);
        }

        #endregion
    }
}
