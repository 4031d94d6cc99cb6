using System;

namespace LANVARIO.Ogc.Ows
{
    /// <summary>
    /// Subclass of the BoundingBox class to model a WGS84 Bounding Box.
    /// </summary>
    /// <remarks>
    /// A WGS84 bounding box:
    /// <list type="bullets">
    ///   <item>Is a <see cref="BoundingBox"/>.</item>
    /// 	<item>Uses the Coordinate reference system 'epsg:4326'.</item>
    /// </list>
    /// </remarks>
    /// <seealso cref="BoundingBox"/>
    [Serializable]
    public class WGS84BoundingBox : BoundingBox
    {
        #region Private fields

        /// <summary>
        /// The CRS and dimension count are fixed in both constructors. They are still settable
        /// through the base properties afterwards.
        /// </summary>
        private const string _fixedCRS = "epsg:4326";
        private const int _fixedDimensions = 2;

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor
        /// </summary>
        public WGS84BoundingBox()
        {
            CoordinateReferenceSystem = _fixedCRS;
            Dimensions = _fixedDimensions;
        }
        /// <summary>
        /// Constructs a Wgs84BoundingBox from a coordinate pair expressed as four double precision values.
        /// </summary>
        public WGS84BoundingBox(double lowerCornerCoord1, double lowerCornerCoord2, double upperCornerCoord1, double upperCornerCoord2)
            : base(lowerCornerCoord1, lowerCornerCoord2, upperCornerCoord1, upperCornerCoord2)
        {
            CoordinateReferenceSystem = _fixedCRS;
            Dimensions = _fixedDimensions;
        }

        #endregion
    }
}
