/*
 * Defines the bounding-box spatial filter, built from any geometry or from two corner coordinate
 * pairs and a reference system wrapped in a GmlEnvelope.
 */
namespace LANVARIO.Ogc.Filter
{
	public class BBOX : SpatialFilter
	{

		public BBOX(PropertyName propertyName, IGeometryPublisher geometryPublisher) : base(propertyName, geometryPublisher)
		{
			
		}

		public BBOX(PropertyName propertyName, double x1, double y1, double x2, double y2, string coordinateReferenceSystem) :
			base(propertyName, new GmlEnvelope(x1, y1, x2, y2, coordinateReferenceSystem)
		)
		{

		}

		public override FilterType FilterType
		{

			get
			{
				return FilterType.BBOX;
			}
		}

	}

}
