using System;
using System.Diagnostics;

namespace Utilities
{
    /// <summary>
    /// Measures one operation: started when made, stopped when disposed. The time is read from
    /// the instance.
    /// </summary>
    public sealed class OperationTimer : IDisposable
    {
        private Stopwatch m_stopwatch = Stopwatch.StartNew();

        /// <summary>
        /// The time so far, or the whole operation's once disposed.
        /// </summary>
        public TimeSpan Elapsed
        {
            get { return m_stopwatch.Elapsed; }
        }

        public void Dispose()
        {
            m_stopwatch.Stop();
        }
    }
}
