using System;
using System.Diagnostics;

namespace Utilities
{
    /// <summary>
    /// Measures one operation: started when made, stopped when disposed. The time is read from
    /// the instance; LastOperationTime holds the time of the operation disposed last in the
    /// process.
    /// </summary>
    public sealed class OperationTimer : IDisposable
    {
        private static TimeSpan s_lastOperationTime;

        private Stopwatch m_stopwatch = Stopwatch.StartNew();

        public static TimeSpan LastOperationTime
        {
            get { return s_lastOperationTime; }
        }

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
            s_lastOperationTime = m_stopwatch.Elapsed;
        }
    }
}
