using System;
using System.Xml;
using LANVARIO.Ogc.Filter;

namespace LANVARIO.Ogc.Ows
{
    /// <summary>
    /// Models an OGC Bounding Box. This class incorporates the WGS84 Bounding Box requirements defined in OGC WMS/WFS
    /// specifications.
    /// </summary>  
    [Serializable]
    public class BoundingBox : IGeometryPublisher
    {
        #region Private fields

        /// <summary>
        /// Each corner is held twice, as the text last set and as a parsed point. Both setters keep
        /// them in step, but only for the first two coordinates.
        /// </summary>
        private string _lowerCorner;
        private string _upperCorner;
        private Point _lowerCornerPoint;
        private Point _upperCornerPoint;
        private string _crs;
        /// <summary>
        /// Set Dimensions before the corners, because it sizes the array that the corner text is
        /// parsed into.
        /// </summary>
        private int _dimensions = 2;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public BoundingBox()
        {
            _lowerCornerPoint = new Point();
            _upperCornerPoint = new Point();
        }
        /// <summary>
        /// Constructs a BoundingBox from a coordinate pair expressed as four double precision values.
        /// </summary>
        public BoundingBox(double lowerCornerCoord1, double lowerCornerCoord2, double upperCornerCoord1, double upperCornerCoord2)
        {
            _lowerCornerPoint = new Point(lowerCornerCoord1, lowerCornerCoord2);
            _upperCornerPoint = new Point(upperCornerCoord1, upperCornerCoord2);
            // Point.ToString writes the same culture-independent text as the GML output.
            _lowerCorner = _lowerCornerPoint.ToString();
            _upperCorner = _upperCornerPoint.ToString();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Gets or sets the lower corner of the BoundingBox.
        /// </summary>
        public string LowerCorner
        {
            get { return _lowerCorner; }
            set
            {
                // With one dimension the point is left unchanged. With more than two, only X and Y
                // are kept.
                var tempVars = new double[Dimensions];
                _lowerCorner = ValidatePositionType(value, Dimensions, tempVars);
                if (tempVars.Length > 1) {
                    _lowerCornerPoint.X = tempVars[0];
                    _lowerCornerPoint.Y = tempVars[1];
                }
            }
        }
        /// <summary>
        /// Gets or sets the upper corner of the BoundingBox.
        /// </summary>
        public string UpperCorner
        {
            get { return _upperCorner; }
            set
            {
                var tempVars = new double[Dimensions];
                _upperCorner = ValidatePositionType(value, Dimensions, tempVars);
                if (tempVars.Length > 1) {
                    _upperCornerPoint.X = tempVars[0];
                    _upperCornerPoint.Y = tempVars[1];
                }
            }
        }
        /// <summary>
        /// Gets or sets the CRS of the BoundingBox.
        /// </summary>
        public string CoordinateReferenceSystem
        {
            get { return _crs; }
            set { _crs = value; }
        }
        /// <summary>
        /// Gets or sets the number of dimensions used to define this BoundingBox.  
        /// </summary>
        public int Dimensions
        {
            get { return _dimensions; }
            set { _dimensions = value; }
        }
        /// <summary>
        /// Gets a Point object that represents the X and Y value of the lower corner of the bounding box.
        /// </summary>
        public Point LowerCornerXY
        {
            get { return _lowerCornerPoint; }
        }
        /// <summary>
        /// Gets a Point object that represents the X and Y value of the upper corner of the bounding box.
        /// </summary>
        public Point UpperCornerXY
        {
            get { return _upperCornerPoint; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Writes a gml:Envelope, with the CRS and dimension attributes only when a CRS is set. The
        /// coordinates are written with XmlConvert, so the output does not depend on the culture.
        /// </summary>
        public virtual void PublishGml(XmlWriter xmlWriter)
        {
            xmlWriter.WriteStartElement("gml", "Envelope", "http://www.opengis.net/gml");
            if (CoordinateReferenceSystem != null)
            {
                xmlWriter.WriteAttributeString("srsName", CoordinateReferenceSystem);
                xmlWriter.WriteAttributeString("srsDimension", _dimensions.ToString());
            }
            xmlWriter.WriteElementString("gml", "lowerCorner", null, string.Format("{0} {1}", XmlConvert.ToString(_lowerCornerPoint.X), XmlConvert.ToString(_lowerCornerPoint.Y)));
            xmlWriter.WriteElementString("gml", "upperCorner", null, string.Format("{0} {1}", XmlConvert.ToString(_upperCornerPoint.X), XmlConvert.ToString(_upperCornerPoint.Y)));
            xmlWriter.WriteEndElement();
        }
        public IFilter CreateBoundingBoxFilter(FilterType filterType)
        {
            return SpatialFilterFactory.CreateFilter(filterType, new PropertyName("http://www.opengis.net/ows", "BoundingBox", "ows"), this);
        }

        #endregion

        #region Overrides

        public override string ToString()
        {
            if (string.IsNullOrEmpty(CoordinateReferenceSystem))
                return string.Format("[{0}],[{1}]", LowerCorner, UpperCorner);
            return string.Format("[{0}],[{1}] : {2}", LowerCorner, UpperCorner, CoordinateReferenceSystem);
        }

        #endregion

        #region Protected and Private Methods

        /// <summary>
        /// A minus sign after a digit gets a space before it, so "10-20" reads as "10 -20" while
        /// "1e-5" stays one number. The split count is capped at numDimensions, and surplus values
        /// stay in the last piece, which then fails to parse. Repeated spaces are skipped. Returns
        /// the normalised text, so "1-2" is stored as "1 -2".
        /// </summary>
        protected static string ValidatePositionType(string positionType, int numDimensions, double[] dd)
        {
            if (positionType == null)
                throw new ArgumentNullException("positionType");
            positionType = System.Text.RegularExpressions.Regex.Replace(positionType, "(?<=[0-9.])-", " -");
            char[] separators = {' '};
            positionType = positionType.Trim();
            var splits = positionType.Split(separators, numDimensions, StringSplitOptions.RemoveEmptyEntries);
            var index = 0;
            foreach (var split in splits)
                dd[index++] = double.Parse(split, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture);
            return positionType;
        }

        #endregion

        #region Point class

        /// <summary>
        /// A class that represents a coordinate pair of X and Y.
        /// </summary>
        [Serializable]
        public class Point
        {
            #region Public properties
	
            /// <summary>
            /// Gets/sets the X value of the coordinate.
            /// </summary>
            public double X { get; set; }

            /// <summary>
            /// Gets/sets the Y value of the coordinate.
            /// </summary>
            public double Y { get; set; }

            #endregion

            #region Constructors

            public Point()
            {
            }
            /// <summary>
            /// Constructs a Point from a coordinate pair expressed as two double precision values.
            /// </summary>
            public Point(double x, double y)
            {
                X = x;
                Y = y;
            }

            #endregion

            #region Overrides

            public override string ToString()
            {
                return string.Format("{0} {1}", XmlConvert.ToString(X), XmlConvert.ToString(Y));
            }

            #endregion

        }

        #endregion
    }

    public enum SectionType
    {
        All,
        ServiceIdentification,
        ServiceProvider,
        OperationsMetadata,
        Contents
    }

}
