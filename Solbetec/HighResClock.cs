using System;
using System.Diagnostics;

namespace Solbetec
{
    /// <summary>
    /// Wall clock with the resolution of the performance counter: the time at start-up plus the
    /// elapsed ticks of a Stopwatch, so log lines written within one millisecond keep their order.
    /// </summary>
    public static class HighResClock
    {
        private static readonly DateTime startTimeUtc = DateTime.UtcNow;
        private static readonly Stopwatch stopwatch = Stopwatch.StartNew();

        public static DateTime Now
        {
            get { return (startTimeUtc + stopwatch.Elapsed).ToLocalTime(); }
        }
    }
}
