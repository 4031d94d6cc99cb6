namespace SchemaProviderCommon
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// The object the editor page reaches through window.external: it calls Close() when the
    /// user is done, and RecordChanged(isDirty, isValid) when the record's state changes.
    /// </summary>
    [ComVisible(true)]
    public class BrowserUserControlScriptObject
    {
        public delegate void ClosedEventHandler(object sender, EventArgs e);
        public delegate void RecordChangedEventHandler(object sender, EditorEventArgs e);

        public event ClosedEventHandler BrowserUserControlClosedEvent;
        public event RecordChangedEventHandler BrowserUserControlRecordChangedEvent;

        public void Close()
        {
            if (BrowserUserControlClosedEvent != null)
            {
                BrowserUserControlClosedEvent(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Script booleans arrive as bool; null or undefined leaves that flag unchanged.
        /// </summary>
        public void RecordChanged(object isDirty, object isValid)
        {
            if (BrowserUserControlRecordChangedEvent != null)
            {
                BrowserUserControlRecordChangedEvent(this, new EditorEventArgs(isDirty as bool?, isValid as bool?));
            }
        }
    }
}
