namespace SchemaProviderCommon
{
    using System;

    /// <summary>
    /// The state an editor page reports when its record changes. A null flag means unchanged.
    /// </summary>
    public class EditorEventArgs : EventArgs
    {
        public EditorEventArgs(bool? isDirty, bool? isValid)
        {
            IsDirty = isDirty;
            IsValid = isValid;
        }

        public bool? IsDirty { get; private set; }
        public bool? IsValid { get; private set; }
    }
}
