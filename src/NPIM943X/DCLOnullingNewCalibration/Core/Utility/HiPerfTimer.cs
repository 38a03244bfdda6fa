namespace Agilent.NPIM943X.DCLOnullingNewCalibration.Core.Utility
{
    using System.Diagnostics;

    /// <summary>
    /// Timing with the high-resolution performance counter.
    /// </summary>
    public class HiPerfTimer
    {
        /// <summary>
        /// Spins until the given number of seconds has passed.
        /// </summary>
        public static void BusyWait(double seconds)
        {
            Stopwatch watch = Stopwatch.StartNew();
            while (watch.Elapsed.TotalSeconds < seconds)
            {
            }
        }
    }
}
