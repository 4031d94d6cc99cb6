using System;



namespace LANVARIO.Ogc.Filter
{
	/// <summary>
	/// Base for filters that test one property against a geometry; subclasses differ only in the
	/// FilterType they report.
	/// </summary>
	public abstract class SpatialFilter : IFilter
	{
		private PropertyName _propertyName;
		private IGeometryPublisher _geometry;
		/// <summary>
		/// Chains to the single-argument constructor first, so propertyName is checked before
		/// geometry.
		/// </summary>
		protected SpatialFilter(PropertyName propertyName, IGeometryPublisher geometry): this(propertyName)
		{
			if(geometry == null)
			{
				throw new ArgumentNullException("geometry");
			}
			_geometry = geometry;
		}
		/// <summary>
		/// Leaves Geometry null; a subclass using this constructor must set it through the
		/// protected setter before Equals or GetHashCode run, or they throw.
		/// </summary>
		protected SpatialFilter(PropertyName propertyName)
		{
			if(propertyName == null)
			{
				throw new ArgumentNullException("propertyName");
			}
			_propertyName = propertyName;
		}
		public PropertyName PropertyName 
		{ 
			get
			{
				return _propertyName;
			}
		}
		public IGeometryPublisher Geometry
		{
			get
			{
				return _geometry;
			}
			protected set
			{
				_geometry = value;
			}
		}
		public abstract FilterType FilterType
		{
			get;
		}
		/// <summary>
		/// Determines whether the specified <see cref="T:System.Object"/> is equal to the current <see cref="T:System.Object"/>.
		/// </summary>
		/// <param name="obj">The <see cref="T:System.Object"/> to compare with the current <see cref="T:System.Object"/>.
		/// </param>
		/// <returns>
		/// true if the specified object  is equal to the current object; otherwise, false.
		/// </returns>
		public override bool Equals(object obj)
		{
			// Reference check first so comparing an instance with itself skips the field
			// comparisons.
			if(obj == this)
			{
				return true;
			}
			// Only the same operator matches, so a Contains and a Within with the same property
			// and geometry differ.
			SpatialFilter ss = obj as SpatialFilter;
			if(ss == null || ss.GetType() != GetType())
			{
				return false;
			}
			return ss._propertyName.Equals(this._propertyName) && ss._geometry.Equals(this._geometry);
		}
		/// <summary>
		/// Serves as a hash function for a particular type. <see cref="M:System.Object.GetHashCode"/> is suitable for use in hashing algorithms and data structures like a hash table.
		/// </summary>
		/// <returns>
		/// A hash code for the current <see cref="T:System.Object"/>.
		/// </returns>
		public override int GetHashCode()
		{
			// Each field's hash is multiplied by 37 and added to the running value; the running
			// value itself is not multiplied, so swapping the two fields gives the same hash.
			int hc = 17;
			hc = 37 * _propertyName.GetHashCode() + hc;
			hc = 37 * _geometry.GetHashCode() + hc;
			return hc;
		}
	}

	#region Spatial filters
	public class Contains : SpatialFilter
	{
		public Contains(PropertyName propertyName, IGeometryPublisher geometry) : base(propertyName, geometry)
		{
		
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.Contains;
			}
		}
	}
	public class Disjoint : SpatialFilter
	{
		public Disjoint(PropertyName propertyName, IGeometryPublisher geometry) : base(propertyName, geometry)
		{
		
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.Disjoint;
			}
		}
	}
	public class Crosses : SpatialFilter
	{
		public Crosses(PropertyName propertyName, IGeometryPublisher geometry) : base(propertyName, geometry)
		{
		
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.Crosses;
			}
		}
	}
	public class Equals : SpatialFilter
	{
		public Equals(PropertyName propertyName, IGeometryPublisher geometry) : base(propertyName, geometry)
		{
		
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.Equals;
			}
		}
	}
	public class Intersects : SpatialFilter
	{
		public Intersects(PropertyName propertyName, IGeometryPublisher geometry) : base(propertyName, geometry)
		{
		
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.Intersects;
			}
		}
	}
	public class Overlaps : SpatialFilter
	{
		public Overlaps(PropertyName propertyName, IGeometryPublisher geometry) : base(propertyName, geometry)
		{
		
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.Overlaps;
			}
		}
	}
	public class Within : SpatialFilter
	{
		public Within(PropertyName propertyName, IGeometryPublisher geometry) : base(propertyName, geometry)
		{
		
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.Within;
			}
		}
	}
	public class Touches : SpatialFilter
	{
		public Touches(PropertyName propertyName, IGeometryPublisher geometry) : base(propertyName, geometry)
		{
		
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.Touches;
			}
		}
	}
	#endregion
}
