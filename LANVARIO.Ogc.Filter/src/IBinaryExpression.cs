/*
 * Defines immutable two-operand filter nodes for arithmetic and comparison. Each concrete class
 * passes its operands to the base constructor and reports a fixed FilterType. The base class holds
 * the operands, rejects null ones, and compares nodes by concrete type and by operands in order.
 * Because operands are themselves IFilter values, nodes nest into expression trees.
 */
using System;

namespace LANVARIO.Ogc.Filter
{
	/// <summary>
	/// Base for filters built from two sub-expressions, used for both arithmetic and comparison
	/// operators.
	/// </summary>
	public abstract class AbstractBinaryExpression : IFilter
	{
		/// <summary>
		/// Both fields are set only in the constructor, so the operands cannot change after
		/// construction.
		/// </summary>
		private IFilter _expression1;
		private IFilter _expression2;
		/// <summary>
		/// Both operands must be non-null, which Equals and GetHashCode rely on.
		/// </summary>
		protected AbstractBinaryExpression(IFilter expression1, IFilter expression2)
		{
			// expression1 is checked first, so when both operands are null the exception names
			// expression1.
			if(expression1 == null)
			{
				throw new ArgumentNullException("expression1");
			}
			if(expression2 == null)
			{
				throw new System.ArgumentNullException("expression2");
			}
			_expression1 = expression1;
			_expression2 = expression2;
		}

		public IFilter Expression1
		{
			get
			{
				return _expression1;
			}
		}
		public IFilter Expression2
		{
			get
			{
				return _expression2;
			}
		}

		public abstract FilterType FilterType
		{
			get;
		}

		
		public override bool Equals(object obj)
		{

			if( obj == this )
			{
				return true;
			}
			// Only the same operator matches, so Add(a, b) differs from Sub(a, b); the operands
			// are compared in order.
			AbstractBinaryExpression other = obj as AbstractBinaryExpression;
			
			// Comparing exact runtime types means a subclass of Add never equals a plain Add, even
			// with equal operands. FilterType is not read here.
			if(other == null || other.GetType() != GetType())
			{
				return false;
			}
			
			// Each operand's own Equals runs here, so nested binary expressions are compared node
			// by node down the tree.
			return _expression1.Equals(other._expression1) && _expression2.Equals(other._expression2);

		}

		
		public override int GetHashCode()
		{
			// Expression1 and Expression2 add in the same way, so Add(a, b) and Add(b, a) hash
			// alike, although Equals tells them apart.
			int hc = 17;
			// Worked example: with operand hashes 1 and 2, hc = 17 + 37·1 = 54, then 54 + 37·2 =
			// 128. The type is not mixed in, so Sub(a, b) also gets 128. Large hashes wrap around
			// silently in the default unchecked context.
			hc = 37 * _expression1.GetHashCode() + hc;
			hc = 37 * _expression2.GetHashCode() + hc;
			return hc;
		}
	}

	#region Binary expressions
	public class Add : AbstractBinaryExpression
	{
		public Add(IFilter expression1, IFilter expression2) : base(expression1, expression2)
		{
			
		}

		/// <summary>
		/// Each subclass returns a constant tag here, which gives callers a value to switch on
		/// instead of testing the runtime type.
		/// </summary>
		public override FilterType FilterType
		{
			get
			{
				return FilterType.Add;
			}
		}
	}
	public class Div : AbstractBinaryExpression
	{
		public Div(IFilter expression1, IFilter expression2) : base(expression1, expression2)
		{
			
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.Div;
			}
		}
	}
	public class Mul : AbstractBinaryExpression
	{
		public Mul(IFilter expression1, IFilter expression2) : base(expression1, expression2)
		{
			
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.Mul;
			}
		}
	}
	public class Sub : AbstractBinaryExpression
	{
		public Sub(IFilter expression1, IFilter expression2) : base(expression1, expression2)
		{
			
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.Sub;
			}
		}
	}
	/// <summary>
	/// The comparison operators inherit the same ordered Equals, so PropertyIsLessThan(a, b) is not
	/// equal to PropertyIsGreaterThan(b, a), even though both express the same condition.
	/// </summary>
	public class PropertyIsEqualTo : AbstractBinaryExpression
	{
		public PropertyIsEqualTo(IFilter expression1, IFilter expression2) : base(expression1, expression2)
		{
			
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.PropertyIsEqualTo;
			}
		}
	}
	public class PropertyIsNotEqualTo : AbstractBinaryExpression
	{
		public PropertyIsNotEqualTo(IFilter expression1, IFilter expression2) : base(expression1, expression2)
		{
			
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.PropertyIsNotEqualTo;
			}
		}
	}
	public class PropertyIsGreaterThan : AbstractBinaryExpression
	{
		public PropertyIsGreaterThan(IFilter expression1, IFilter expression2) : base(expression1, expression2)
		{
			
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.PropertyIsGreaterThan;
			}
		}
	}
	public class PropertyIsGreaterThanOrEqualTo : AbstractBinaryExpression
	{
		public PropertyIsGreaterThanOrEqualTo(IFilter expression1, IFilter expression2) : base(expression1, expression2)
		{
			
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.PropertyIsGreaterThanOrEqualTo;
			}
		}
	}
	public class PropertyIsLessThan : AbstractBinaryExpression
	{
		public PropertyIsLessThan(IFilter expression1, IFilter expression2) : base(expression1, expression2)
		{
			
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.PropertyIsLessThan;
			}
		}
	}
	/// <summary>
	/// Like the other subclasses, this one adds no state, so its operands are checked and compared
	/// only by the base class.
	/// </summary>
	public class PropertyIsLessThanOrEqualTo : AbstractBinaryExpression
	{
		public PropertyIsLessThanOrEqualTo(IFilter expression1, IFilter expression2) : base(expression1, expression2)
		{
			
		}

		public override FilterType FilterType
		{
			get
			{
				return FilterType.PropertyIsLessThanOrEqualTo;
			}
		}
	}
	#endregion
}
