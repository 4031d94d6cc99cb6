/*
 * Turns a spatial FilterType value into a new instance of the matching spatial filter class,
 * passing the property name and geometry straight to its constructor. The constructors throw
 * ArgumentNullException for a null property name or geometry.
 */
namespace LANVARIO.Ogc.Filter
{
	using System.Diagnostics;

	/// <summary>
	/// Creates Spatial Filters.
	/// </summary>
	public static class SpatialFilterFactory
	{
		public static IFilter CreateFilter(FilterType filterType, 
			PropertyName propertyName, IGeometryPublisher geometry)
		{
			// This stays null when no case matches.
			IFilter filter = null;
			switch(filterType)
			{
			case FilterType.BBOX:
				// This uses the geometry constructor of BBOX, never the one that takes corner
				// coordinates.
				filter = new BBOX(propertyName, geometry);
				break;

			case FilterType.Contains:
				filter = new Contains(propertyName, geometry);
				break;

			case FilterType.Crosses:
				filter = new Crosses(propertyName, geometry);
				break;

			case FilterType.Disjoint:
				filter = new Disjoint(propertyName, geometry);
				break;

			case FilterType.Equals:
				filter = new Equals(propertyName, geometry);
				break;

			case FilterType.Intersects:
				filter = new Intersects(propertyName, geometry);
				break;

			case FilterType.Overlaps:
				filter = new Overlaps(propertyName, geometry);
				break;

			case FilterType.Touches:
				filter = new Touches(propertyName, geometry);
				break;

			case FilterType.Within:
				filter = new Within(propertyName, geometry);
				break;
            
			// Returns null for any non-spatial type, after failing in debug builds.
			default:
				// Debug.Fail is compiled only when DEBUG is defined. In other builds, control
				// falls through to return the null filter.
				Debug.Fail(string.Format("unsupported FilterType {0} [{1}]", filterType, filterType.ToString()));
                break;
            }                                                   
			return filter;
		}
	}
}
