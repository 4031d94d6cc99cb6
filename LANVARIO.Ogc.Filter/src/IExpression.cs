/*
 * Defines the two leaf operands used inside filters: a literal string value, and a property
 * reference qualified by a namespace. Both compare by value, and each hash is built from exactly
 * the fields its Equals checks.
 */
using System;

namespace LANVARIO.Ogc.Filter
{
	public class Literal : IFilter
	{
		private string _value;
		/// <summary>
		/// A null value is accepted and treated as an ordinary value by Equals and GetHashCode.
		/// </summary>
		public Literal(string value)
		{
			_value = value;
		}
		public string Value
		{
			get
			{
				return _value;
			}
		}

		public override bool Equals(object obj)
		{

			if( obj == this )
			{
				return true;
			}
			Literal l = obj as Literal;
			if(l == null)
			{
				return false;
			}
			else
			{
				// Two null values are equal, and a null value never equals a non-null one. When
				// only this value is null, string.Equals(null) returns false.
				if(l._value == null)
				{
					if(_value == null)
					{
						return true;
					}
					else
					{
						return false;
					}
				}
				return l._value.Equals(this._value);
			}
		}

		public override int GetHashCode()
		{
            // A null value hashes as 0, so the result is 17.
            return 37 * (_value == null ? 0 : _value.GetHashCode()) + 17;

		}

        public FilterType FilterType
        {
            get
            {
                return FilterType.Literal;
            }
        }
		
	}
	public class PropertyName : IFilter
	{
		private string _name;
		private string _Namespace;
		private string _namespacePrefix;
		/// <summary>
		/// The name is required. The namespace and prefix are trimmed, so " urn:x " and "urn:x"
		/// compare equal.
		/// </summary>
		public PropertyName(string Namespace, string name, string namespacePrefix)
		{
			if(name == null)
			{
				throw new System.ArgumentNullException("name");
			}			
			_name = name;
			_Namespace = (Namespace == null) ? null : Namespace.Trim() ;
			_namespacePrefix = (namespacePrefix == null) ? null : namespacePrefix.Trim() ;
		}
		public PropertyName(string Namespace, string name) : this(Namespace, name, null)
		{
		}

		public string Name
		{
			get
			{
				return _name;
			}
		}
		public string Namespace
		{
			get
			{
				return _Namespace;
			}
		}

		public string NamespacePrefix
		{
			get
			{
				return _namespacePrefix;
			}
		}
		
		public override bool Equals(object obj)
		{

			if( obj == this )
			{
				return true;
			}
			PropertyName pn = obj as PropertyName;
			if(pn == null)
			{
				return false;
			}
			// The prefix is ignored, so two names with the same namespace but different prefixes
			// are equal. The static string.Equals also treats two null namespaces as equal.
			return pn._name.Equals(this._name) && string.Equals(pn._Namespace, this._Namespace);

		}

		public override int GetHashCode()
		{
			int hc = 17;
			hc = 37 * _name.GetHashCode() + hc;
			hc = 37 * (_Namespace == null ? 0 : _Namespace.GetHashCode()) + hc;
			return hc;
		}
		public FilterType FilterType
		{
			get
			{
				return FilterType.PropertyName;
			}
		}
	}

}
