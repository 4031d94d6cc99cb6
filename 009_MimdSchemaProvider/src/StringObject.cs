using System;

namespace MimdSchemaProvider
{
    public class StringObject : MimdSchemaBase, ICloneable
    {
        private string _value;

        public StringObject()
        { }

        public StringObject(string value)
        { Value = value; }

        public string Value
        {
            get { return _value; }
            set { OnDataChanged("Value", ref _value, ref value); }
        }

        /// <summary>
        /// A memberwise copy is enough for Value because strings are immutable, so changing the
        /// copy's Value leaves the original untouched.
        /// </summary>
        public object Clone()
        { return MemberwiseClone(); }

        /// <summary>
        /// Never returns null; a null Value becomes an empty string.
        /// </summary>
        public override string ToString()
        { return !string.IsNullOrEmpty(Value) ? Value : String.Empty; }
    }
}
