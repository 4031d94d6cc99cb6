/*
 * Holds a coordinate reference's code and code-space strings and checks each one as it is
 * assigned. A null or empty value records an error under the property's name in the inherited
 * error list, and a non-empty value clears that error. The value is then stored through
 * OnDataChanged, which marks the record dirty even when the value is unchanged and raises
 * PropertyChanged only on a real change. RecordChanged is raised on every assignment, so listeners
 * can re-check validity.
 */
using System;
using System.Text;
using System.Windows;
using SchemaProviderCommon;
using SchemaProviderDefinitions;

namespace MimdSchemaProvider
{
    public class CoordinateSystem : MimdSchemaBase
    {
        #region internal events
        /// <summary>
        /// Only calls the base raise, which passes this instance as the sender whatever sender
        /// argument is given.
        /// </summary>
        internal override void OnRecordChanged(object sender, EventArgs e)
        {
            // execute any inherited methods
            base.OnRecordChanged(sender, e);
        }
        #endregion // internal events
        
        #region enums and constants
        /// <summary>
        /// These are resource keys looked up through ResourceManager when an error is recorded, not
        /// the message text itself.
        /// </summary>
        private static readonly string COORD_REF_CODE_INVALID = "MimdSchema.MessageBox.Message.CodeInValid";
        private static readonly string COORD_REF_CODESPACE_INVALID = "MimdSchema.MessageBox.Message.CodeSpaceInValid";
        #endregion // enums and constants

        #region properties
        private string _code;
        public string Code
        {
            get
            {
                return _code;
            }
            set
            {
                // AddError skips keys already present, so repeated empty assignments keep the
                // first message until a non-empty value removes the "Code" entry.
                if (String.IsNullOrEmpty(value))
                {
                    AddError("Code", ResourceManager.GetString(COORD_REF_CODE_INVALID));
                }
                else
                {
                    RemoveError("Code");
                }

                // Runs after validation so the stored value and the error state match.
                this.OnDataChanged<string>("Code", ref _code, ref value);
                // Raised with null args even when the value did not change.
                OnRecordChanged(this, null);
            }
        }
        private string _codeSpace;
        public string CodeSpace
        {
            get
            {
                return _codeSpace;
            }
            set
            {
                if (String.IsNullOrEmpty(value))
                {
                    AddError("CodeSpace", ResourceManager.GetString(COORD_REF_CODESPACE_INVALID));
                }
                else
                {
                    RemoveError("CodeSpace");
                }

                this.OnDataChanged<string>("CodeSpace", ref _codeSpace, ref value);
                OnRecordChanged(this, null);
            }
        }
        #endregion // properties
    }
}
