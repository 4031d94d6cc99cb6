/*
 * Holds feature id strings as one filter. Ids are appended with Add and enumerated in insertion
 * order. Two collections are equal only when they hold the same ids in the same positions.
 */
using System;

using System.Collections;

namespace LANVARIO.Ogc.Filter
{
	public class FeatureIdCollection : IFilter, IEnumerable
	{
		private ArrayList _FeatureIds;

		public FeatureIdCollection()
		{
			_FeatureIds = new ArrayList();
		}

		public void Add(string fid)
		{
			// Null ids are rejected so that Equals and GetHashCode can call methods on every
			// stored element without checks.
			if(fid == null)
			{
				throw new ArgumentNullException("fid");
			}
			_FeatureIds.Add(fid);
		}
		

		public int Count
		{
			get
			{
				return _FeatureIds.Count;
			}
		}



		public override bool Equals(object obj)
		{
  			if(obj == this)
			{
				return true;
			}
			FeatureIdCollection fc = obj as FeatureIdCollection;
			if(fc == null)
			{
				return false;
			}
			if(fc._FeatureIds.Count != _FeatureIds.Count)
			{
				return false;
			}
			for(int i = 0, n = fc._FeatureIds.Count; i < n; i ++)
			{
				// Comparison is positional, so ["a","b"] and ["b","a"] are not equal.
				if(! fc._FeatureIds[i].Equals(_FeatureIds[i]))
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			int hc = 17;

			foreach(string feature in _FeatureIds)
			{
				// Each id adds 37 times its hash to a running sum, so the result ignores order.
				hc = 37 * feature.GetHashCode() + hc;
			}
			return hc;
		}

		public FilterType FilterType
		{
			get
			{
				return FilterType.FeatureId;
			}
		}

		public IEnumerator GetEnumerator()
		{
			return _FeatureIds.GetEnumerator();
		}
	}
}
