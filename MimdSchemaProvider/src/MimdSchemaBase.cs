namespace MimdSchemaProvider
{
    using System.ComponentModel;
    using System;

    /// <summary>
    /// Holds one message per property name and serves it to WPF through IDataErrorInfo. A name with
    /// no entry counts as having no error.
    /// </summary>
    public class ErrorValidation : IDataErrorInfo
    {
        private System.Collections.Generic.Dictionary<string, string> _validationList;
        public ErrorValidation()
        {
            _validationList = new System.Collections.Generic.Dictionary<string, string>();
        }
        public void AddError(string elementName, string errorMessage)
        {
            // When a name is added again, the first message is kept and the new one is ignored. A
            // changed message appears only after the error is removed and added again.
            if (!_validationList.ContainsKey(elementName))
            {
                _validationList.Add(elementName, errorMessage);
            }
        }

        public void RemoveError(string elementName)
        {
            if (_validationList.ContainsKey(elementName))
            {
                _validationList.Remove(elementName);
            }
        }

        public bool IsValid
        {
            get 
            {
                return _validationList.Count > 0 ? false : true;
            }
        }
        /// <summary>
        /// Messages are joined with no separator, in dictionary order. For example, "A" and "B"
        /// become "AB".
        /// </summary>
        public override string ToString()
        {
            string errors = string.Empty;

            foreach (string error in _validationList.Values)
            {
                errors = errors + error;
            }
            return errors;
        }
        #region IDataErrorInfo Members

        public string Error
        {
            get { return ToString(); }
        }

        public string this[string propertyName]
        {
            get 
            {
                if (_validationList.ContainsKey(propertyName))
                {
                    return _validationList[propertyName];
                }
                else
                {
                    // The empty string tells WPF that the property has no error.
                    return string.Empty; 
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// This is a base class for the MIMD model classes. It inherits from ErrorValidation
    /// and implements INotifyPropertyChanged, which allows us to fire PropertyChanged() events.
    /// </summary>
    public abstract class MimdSchemaBase : ErrorValidation, INotifyPropertyChanged
    {
        #region protected variables
        /// <summary>
        /// Tracks whether the state of the model has changed, since
        /// the last save.
        /// </summary>
        protected bool _isDirty = false;
        #endregion // protected variables

        #region constructor
        protected MimdSchemaBase()
        {
            _isDirty = false;
        }
        #endregion // constructor

        #region public properties
        /// <summary>
        /// Tracks whether the state of this instance has changed, since
        /// the last save.
        /// </summary>
        public virtual bool IsDirty
        {
            get
            {
                return _isDirty;
            }
            set
            {
                _isDirty = value;
            }
        }
        #endregion // public properties

        #region public events
        internal EventHandler _RecordChanged;
        public event EventHandler RecordChanged
        {
            add
            {
                _RecordChanged += value;
            }
            remove
            {
                _RecordChanged -= value;
            }
        }

        /// <summary>
        /// Always sends this instance as the sender and ignores the sender argument. Listeners
        /// therefore cannot tell which control triggered the change.
        /// </summary>
        internal virtual void OnRecordChanged(object sender, EventArgs e)
        {
            EventHandler changed = _RecordChanged;

            if (changed != null)
            {
                changed(this, e);
            }
        }
        #endregion // public events

        #region PropertyChanged interface
        /// <summary>
        /// Event - raised when a PropertyChanged event is fired.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Convenience method to make the code easier to read, and it also
        /// takes care of any input checking.
        /// </summary>
        /// <typeparam name="T">The type of the property.</typeparam>
        /// <param name="propertyName">The name of the property.</param>
        /// <param name="oldPropertyValue">The old property value.</param>
        /// <param name="newPropertyValue">The new property value.</param>
        protected void OnDataChanged<T>(string propertyName, ref T oldPropertyValue, ref T newPropertyValue)
        {
            // The record is marked dirty before the equality check, so assigning an unchanged
            // value still makes it dirty. This is why loading clears the flag afterwards.
            IsDirty = true;

            // When the value is equal, neither the field nor PropertyChanged is touched. This
            // keeps a binding from re-entering the setter on its own echo.
            if (object.Equals(oldPropertyValue, newPropertyValue))
            {
                return;
            }

            oldPropertyValue = newPropertyValue;

            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
        #endregion
    }
}
