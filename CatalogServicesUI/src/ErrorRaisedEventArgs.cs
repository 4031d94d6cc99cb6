/*
 * Carries an error code, a message and the name of the function that raised the error to event
 * handlers; the values are fixed at construction and exposed read-only.
 */
using System;

namespace CatalogServicesUI
{
    public class ErrorRaisedEventArgs : EventArgs
    {       
        #region Constructors

        public ErrorRaisedEventArgs(int errorCode, string errorMessage, string functionName)
        {
            _errorCode = errorCode;
            _errorMessage = errorMessage; 
            _functionName = functionName;
        }

        #endregion Constructors

        #region Properties

        public int ErrorCode
        {
            get { return _errorCode; }
        }
        public string ErrorMessage
        {
            get { return _errorMessage; }
        }
        public string FunctionName
        {
            get { return _functionName; }
        }

        #endregion Properties

        #region Private member variables
        
        /// <summary>
        /// These initial values are always overwritten by the only constructor, which stores its
        /// arguments as given, null included.
        /// </summary>
        private int _errorCode = -1;
        private string _errorMessage = "";
        private string _functionName = "";
        #endregion
    }
}
