/*
 * Defines three comparison filter nodes. The first matches a property against a literal pattern
 * using wildcard, single-character and escape markers. The second tests for null on either a
 * property name or a literal. The third tests whether an expression lies between two bounds. Each
 * node checks its inputs in the constructor and keeps them unchanged afterwards. Equality compares
 * the parts by value through their own Equals, and GetHashCode combines the same parts so that
 * equal nodes hash alike.
 */
using System;

namespace LANVARIO.Ogc.Filter
{
	public class PropertyIsLike : IFilter
	{
		private string _wildCard;
		private string _singleChar;
		private string _escape;
		private PropertyName _propertyName;
		private Literal _literal;

		/// <summary>
		/// All five arguments are required. The checks run in the order wildCard, escape,
		/// singleChar, so if both escape and singleChar are null, the exception names escape.
		/// Because no field can be null, Equals and GetHashCode dereference every field without
		/// guards.
		/// </summary>
		public PropertyIsLike(string wildCard, string singleChar, string escape, PropertyName propertyName, Literal literal)
		{
			if(wildCard == null)
			{
				throw new System.ArgumentNullException("wildCard");
			}
			if(escape == null)
			{
				throw new System.ArgumentNullException("escape");
			}
			if(singleChar == null)
			{
				throw new System.ArgumentNullException("singleChar");
			}
			if(propertyName == null)
			{
				throw new System.ArgumentNullException("propertyName");
			}
			if(literal == null)
			{
				throw new System.ArgumentNullException("literal");
			}
			_wildCard = wildCard;
			_singleChar = singleChar;
			_escape = escape;
			_propertyName = propertyName;
			_literal = literal;
		}

		public string WildCard
		{
			get
			{
				return _wildCard;
			}
		}

		public string SingleChar
		{
			get
			{
				return _singleChar;
			}
		}

		public string Escape
		{
			get
			{
				return _escape;
			}
		}

		public PropertyName PropertyName
		{
			get
			{
				return _propertyName;
			}
		}

		public Literal Literal
		{
			get
			{
				return _literal;
			}
		}
		
		public override bool Equals(object obj)
		{

			if( obj == this )
			{
				return true;
			}
			PropertyIsLike pl = obj as PropertyIsLike;
			if(pl == null)
			{
				return false;
			}
			// All five parts must match. The marker strings use string.Equals, which compares
			// ordinally, so "*" and "%" are different wildcards even when they mean the same
			// thing.
			return pl._escape.Equals(this._escape) && pl._literal.Equals(this._literal) && pl._propertyName.Equals(this._propertyName) && pl._singleChar.Equals(this._singleChar) && pl._wildCard.Equals(this._wildCard);

		}

		public override int GetHashCode()
		{
			int hc = 17;

			// Each part adds 37 times its hash to the sum. This uses the same five fields that
			// Equals checks.
			hc = 37 * _escape.GetHashCode() + hc;
			hc = 37 * _literal.GetHashCode() + hc;
			hc = 37 * _propertyName.GetHashCode() + hc;
			hc = 37 * _singleChar.GetHashCode() + hc;
			hc = 37 * _wildCard.GetHashCode() + hc;
			return hc;
		}

		public FilterType FilterType
		{
			get
			{
				return FilterType.PropertyIsLike;
			}
		}
	}
	public class PropertyIsNull : IFilter
	{
		private PropertyName _propertyName;
		private Literal _literal;

		/// <summary>
		/// Only one of the two fields is set, by whichever constructor is used, and the other stays
		/// null. The value of _literal alone tells which kind of node was built.
		/// </summary>
		public PropertyIsNull(PropertyName propertyName)
		{
			if (propertyName == null)
			{
				throw new System.ArgumentNullException("propertyName");
			}
			_propertyName = propertyName;
		}
		public PropertyIsNull(Literal literal)
		{
			if (literal == null)
			{
				throw new System.ArgumentNullException("literal");
			}
			_literal = literal;
		}
		public PropertyName PropertyName
		{
			get
			{
				return _propertyName;
			}
		}

		public Literal Literal
		{
			get
			{
				return _literal;
			}
		}

		public override bool Equals(object obj)
		{

			if( obj == this )
			{
				return true;
			}
			
			PropertyIsNull pn = obj as PropertyIsNull;
			if(pn == null)
			{
				return false;
			}
			// If the other node was built from a property name, its name is compared with ours. A
			// literal-built node has a null name here, so PropertyName.Equals returns false and
			// mixed kinds never match. The reverse case fails the same way through Literal.Equals.
			if(pn._literal == null)
			{
				return pn._propertyName.Equals(this._propertyName);
			}
			else
			{
				return pn._literal.Equals(this._literal);
			}
		}

		public override int GetHashCode()
		{
			int hc = 17;

			// The hash branches on the same field as Equals, so only the field that was actually
			// set contributes.
			if(_literal == null)
			{
				hc = 37 * _propertyName.GetHashCode() + hc;
			}
			else
			{
				hc = 37 * _literal.GetHashCode() + hc;
			}
			return hc;
		}
		public FilterType FilterType
		{
			get
			{
				return FilterType.PropertyIsNull;
			}
		}
	}
	public class PropertyIsBetween : IFilter
	{
		private IFilter _expression;
		private IFilter _lowerBoundary;
		private IFilter _upperBoundary;

		/// <summary>
		/// All three parts may be any filter node. The bounds are stored as given, without being
		/// compared to each other.
		/// </summary>
		public PropertyIsBetween(IFilter expression, IFilter lowerBoundary, IFilter upperBoundary)
		{
			if(expression == null)
			{
				throw new System.ArgumentNullException("expression");
			}
			if(lowerBoundary == null)
			{
				throw new System.ArgumentNullException("lowerBoundary");
			}
			if(upperBoundary == null)
			{
				throw new System.ArgumentNullException("upperBoundary");
			}
			_expression = expression;
			_lowerBoundary = lowerBoundary;
			_upperBoundary = upperBoundary;
		}
		public IFilter Expression
		{
			get
			{
				return _expression;
			}
		}
		
		public IFilter LowerBoundary
		{
			get
			{
				return _lowerBoundary;
			}
		}

		public IFilter UpperBoundary
		{
			get
			{
				return _upperBoundary;
			}
		}

		public override bool Equals(object obj)
		{

			if( obj == this )
			{
				return true;
			}
			PropertyIsBetween pb = obj as PropertyIsBetween;
			if(pb == null)
			{
				return false;
			}
			// The order of the bounds matters: swapping the lower and upper bounds makes the nodes
			// unequal.
			return pb._expression.Equals(this._expression) && pb._lowerBoundary.Equals(this._lowerBoundary) && pb._upperBoundary.Equals(this._upperBoundary);

		}

		
		public override int GetHashCode()
		{
			int hc = 17;
			hc = 37 * _expression.GetHashCode() + hc;
			hc = 37 * _lowerBoundary.GetHashCode() + hc;
			hc = 37 * _upperBoundary.GetHashCode() + hc;
			return hc;
		}
		public FilterType FilterType
		{
			get
			{
				return FilterType.PropertyIsBetween;
			}
		}
	}
}
