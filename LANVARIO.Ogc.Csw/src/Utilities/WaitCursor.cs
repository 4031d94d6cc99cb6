using System;
using System.Windows.Input;

namespace Utilities
{
    /// <summary>
    /// Shows the wait cursor over the application's windows while it lives; disposing it puts
    /// back the cursor that was shown before. Made and disposed on the UI thread.
    /// </summary>
    public sealed class WaitCursor : IDisposable
    {
        private Cursor m_previousCursor;

        public WaitCursor()
        {
            m_previousCursor = Mouse.OverrideCursor;
            Mouse.OverrideCursor = Cursors.Wait;
        }

        public void Dispose()
        {
            Mouse.OverrideCursor = m_previousCursor;
        }
    }
}
