using System.Diagnostics;
using Debug = UnityEngine.Debug;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Measures how long a city map takes to open: each start logs the time of the previous
    /// measurement and begins a new one.
    /// </summary>
    public static class StopwatchLogger
    {
        private static readonly Stopwatch stopwatch = new Stopwatch();

        public static void StartLogging()
        {
            if (stopwatch.IsRunning)
            {
                Debug.Log("StopwatchLogger: " + stopwatch.ElapsedMilliseconds + " ms since last start");
            }

            stopwatch.Reset();
            stopwatch.Start();
        }
    }
}
