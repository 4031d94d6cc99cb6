/*
 * Holds an ID, name and bounding box for one mapper window; equality and hashing use only the ID,
 * so instances that differ in name or box compare equal.
 */
using System;
using LANVARIO.Ogc.Ows;

namespace CatalogServicesUI
{
	[Serializable]
	public class MapperWindowInfo
	{
		private int _id;
		private string _name;
		private BoundingBox _bbox;

		public MapperWindowInfo()
		{
		}

		public MapperWindowInfo(int id, string name)
		{
			_id = id;
			_name = name;
		}

		public int ID
		{
			get { return _id; }
			set { _id = value; }
		}
		public string Name
		{
			get { return _name; }
			set { _name = value; }
		}
		public BoundingBox BBox
		{
			get { return _bbox; }
			set { _bbox = value; }
		}

		/// <summary>
		/// Returns null when built with the parameterless constructor and Name is never set.
		/// </summary>
		public override string ToString() {
		    return _name;
		}
		
		public override bool Equals(object obj)
		{
			MapperWindowInfo other = obj as MapperWindowInfo;
			return other != null && other.ID == ID;
		}

		public override int GetHashCode()
		{
			return ID;
		}
	}
}
