/*
 * Times a block of code: the stopwatch starts in the constructor, and Dispose stops it and passes
 * the elapsed time to the optional callback, so a using block around Start(callback) reports its
 * own duration.
 */
using System;
using System.Diagnostics;

namespace dorvaFen.Adapter.Common.Helpers
{
    public class TimingHelper : IDisposable
    {
        private Stopwatch _stopwatch = new Stopwatch();
        private Action<TimeSpan> _callback;

        public TimingHelper()
        {
            _stopwatch.Start();
        }

        public TimingHelper(Action<TimeSpan> callback) : this()
        {
            _callback = callback;
        }

        public static TimingHelper Start(Action<TimeSpan> callback)
        {
            return new TimingHelper(callback);
        }

        public void Dispose()
        {
            _stopwatch.Stop();

            if (_callback != null)
            {
                _callback(Result);
            }
        }

        /// <summary>
        /// Reads the stopwatch live while it runs and stays fixed after Dispose.
        /// </summary>
        public TimeSpan Result
        {
            get
            {
                return _stopwatch.Elapsed;
            }
        }
    }
}
