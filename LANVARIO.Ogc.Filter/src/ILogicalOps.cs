/*
 * Defines the logical combinators: And and Or over a list of filters, and Not over a single
 * filter. The constructors store the caller's list object itself, so later changes to that list
 * show through Operands, Equals and GetHashCode. Equality is positional across the operands, while
 * the hash sums the operand hashes and so ignores order.
 */
using System;
using System.Collections;

namespace LANVARIO.Ogc.Filter
{
	public class And : IFilter
	{
		private IList _operands;
		public And(IList operands)
		{
			if(operands == null)
			{
				throw new System.ArgumentNullException("operands");
			}
			// A list with fewer than two entries throws ArgumentOutOfRangeException; for example,
			// a one-element list is refused. The count is checked only here, at construction.
			if(operands.Count < 2)
			{
				throw new System.ArgumentOutOfRangeException("operands");
			}
			_operands = operands;
		}
		public IList Operands
		{
			get
			{
				return _operands;
			}
		}
		
		public override bool Equals(object obj)
		{
			if(obj == this)
			{
				return true;
			}
			And a = obj as And;
			if(a == null)
			{
				return false;
			}
			if(a._operands.Count != _operands.Count)
			{
				return false;
			}
			for(int i = 0, n = _operands.Count; i < n; i ++)
			{
				// And(a, b) and And(b, a) are unequal even though both hash the same.
				if(! a._operands[i].Equals(_operands[i]))
				{
					return false;
				}
			}
			return true;

		}

		public override int GetHashCode()
		{
			int hc = 17;

			// The foreach casts each element to IFilter, so an element of any other type throws
			// InvalidCastException here.
			foreach(IFilter filter in _operands)
			{
				hc = 37 * filter.GetHashCode() + hc;
			}
			return hc;
		}
		public FilterType FilterType
		{
			get
			{
				return FilterType.And;
			}
		}
	}

	public class Or : IFilter
	{
		private IList _operands;

		public Or(IList operands)
		{
			if(operands == null)
			{
				throw new System.ArgumentNullException("operands");
			}
			if(operands.Count < 2)
			{
				throw new System.ArgumentOutOfRangeException("operands");
			}
			_operands = operands;
		}
		public IList Operands
		{
			get
			{
				return _operands;
			}
		}
		
		public override bool Equals(object obj)
		{
			if(obj == this)
			{
				return true;
			}
			// The type test plus cast has the same effect as the as-and-null check used by And.
			if(!(obj is Or))
			{
				return false;
			}
			Or o = (Or)obj;
			if(o._operands.Count != _operands.Count)
			{
				return false;
			}
			for(int i = 0, n = _operands.Count; i < n; i ++)
			{
				if(! o._operands[i].Equals(_operands[i]))
				{
					return false;
				}
			}
			return true;
		}

		public override int GetHashCode()
		{
			int hc = 17;

			foreach(IFilter filter in _operands)
			{
				hc = 37 * filter.GetHashCode() + hc;
			}
			return hc;
		}
		public FilterType FilterType
		{
			get
			{
				return FilterType.Or;
			}
		}
	}
	public class Not : IFilter
	{
		private IFilter _operand;

		public Not(IFilter operand)
		{
			if(operand == null)
			{
				throw new System.ArgumentNullException("operand");
			}
			_operand = operand;
		}
		public IFilter Operand
		{
			get
			{
				return _operand;
			}
		}

		public override bool Equals(object obj)
		{
			if( obj == this )
			{
				return true;
			}
			
			Not n = obj as Not;
			if(n == null)
			{
				return false;
			}
			return n._operand.Equals(this._operand);
		}

		
		public override int GetHashCode()
		{
            // The result depends only on the single operand's hash.
            return 37 * _operand.GetHashCode() + 17;

		}
		public FilterType FilterType
		{
			get
			{
				return FilterType.Not;
			}
		}
	}
}
