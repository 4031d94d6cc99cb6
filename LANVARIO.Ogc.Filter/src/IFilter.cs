namespace LANVARIO.Ogc.Filter
{
	/// <summary>
	/// Root of every filter object, expression and operator alike; FilterWriter switches on the
	/// FilterType to choose the element it writes.
	/// </summary>
	public interface IFilter
	{
		FilterType FilterType
		{
			get;
		}
	}

	/// <summary>
	/// The Filter Encoding 1.1 element each filter object stands for. The values are only switched
	/// on, never stored.
	/// </summary>
	public enum FilterType
	{
		PropertyName,
		Literal,
		Add,
		Sub,
		Mul,
		Div,
		PropertyIsEqualTo,
		PropertyIsNotEqualTo,
		PropertyIsLessThan,
		PropertyIsGreaterThan,
		PropertyIsLessThanOrEqualTo,
		PropertyIsGreaterThanOrEqualTo,
		PropertyIsLike,
		PropertyIsNull,
		PropertyIsBetween,
		And,
		Or,
		Not,
		BBOX,
		Equals,
		Disjoint,
		Touches,
		Within,
		Overlaps,
		Crosses,
		Intersects,
		Contains,
		FeatureId
	}

	/// <summary>
	/// A geometry that writes itself as GML into a filter's spatial operator.
	/// </summary>
	public interface IGeometryPublisher
	{
		void PublishGml(System.Xml.XmlWriter xmlWriter);
	}
}
