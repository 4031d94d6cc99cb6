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
        /// The copy takes Value and the dirty flag; its error list and event subscribers start
        /// empty, so changing the copy leaves the original and its listeners untouched.
        /// </summary>
        public object Clone()
        { return new StringObject { _value = _value, _isDirty = _isDirty }; }

        /// <summary>
        /// Never returns null; a null Value becomes an empty string.
        /// </summary>
        public override string ToString()
        { return !string.IsNullOrEmpty(Value) ? Value : String.Empty; }
    }
}
