/*
 * Static time helpers: a base time scale mirrored into Unity's Time.timeScale, a millisecond
 * counter read from an Android Java class and turned into TimeSpan ticks, a localized countdown
 * label built from a TimeSpan, and a shift of the current UTC time by a tick offset.
 */
using System;
using I2.Loc;
using UnityEngine;

namespace Belrino
{
    public static class TimeHelper
    {
        public static float BaseScale
        {
            get
            {
                return baseScale;
            }
            set
            {
                // The backing field and Time.timeScale change together here; writing
                // Time.timeScale directly leaves this field stale.
                baseScale = value;
                Time.timeScale = value;
            }
        }

        public static long GetCurrentSystemTicks()
        {
            // Milliseconds times 10,000 ticks each, so 1,500 ms gives 15,000,000 ticks.
            return nativeStopwatch.CallStatic<long>("GetElapsedMillis") * TimeSpan.TicksPerMillisecond;
        }

        public static string GenerateTimeString(string preLabel, TimeSpan timeSpan, string postLabel, bool useFullWords = false)
        {
            if (timeSpan.TotalSeconds > 0)
            {
                // Counts round up by one: 42.5 seconds shows 43; the singular label appears only
                // when Seconds is 0, as in 500 ms giving 1.
                int iTimeLabel = timeSpan.Seconds + 1;
                string sTimeLabel = (iTimeLabel == 1 ? ScriptLocalization.Get(useFullWords ? SecondTag : SecondTagA)
                    : ScriptLocalization.Get(useFullWords ? SecondsTag : SecondsTagA));

                // Only the largest nonzero unit is shown, also rounded up: 1 day 5 hours gives 2
                // days.
                if (timeSpan.Days > 0)
                {
                    iTimeLabel = timeSpan.Days + 1;
                    sTimeLabel = ScriptLocalization.Get(useFullWords ? DaysTag : DaysTagA);
                }
                else if (timeSpan.Hours > 0)
                {
                    iTimeLabel = timeSpan.Hours + 1;
                    sTimeLabel = ScriptLocalization.Get(useFullWords ? HoursTag : HoursTagA);
                }
                else if (timeSpan.Minutes > 0)
                {
                    iTimeLabel = timeSpan.Minutes + 1;
                    sTimeLabel = ScriptLocalization.Get(useFullWords ? MinutesTag : MinutesTagA);
                }

                return preLabel + iTimeLabel + " " + sTimeLabel + postLabel;
            }

            // Zero or negative spans give an empty label.
            return string.Empty;
        }

        public static DateTime AddSystemTicksToUtcNow(long systemTicks)
        {
            // Negative ticks yield a time before now.
            return DateTime.UtcNow.AddTicks(systemTicks);
        }

        /// <summary>
        /// Localization keys for full words; the abbreviated ones follow.
        /// </summary>
        private static readonly string DaysTag = "time_days";
        private static readonly string HoursTag = "time_hours";
        private static readonly string MinutesTag = "time_minutes";
        private static readonly string SecondsTag = "time_seconds";
        private static readonly string SecondTag = "time_second";

        private static readonly string DaysTagA = "time_days_abb";
        private static readonly string HoursTagA = "time_hours_abb";
        private static readonly string MinutesTagA = "time_minutes_abb";
        private static readonly string SecondsTagA = "time_seconds_abb";
        private static readonly string SecondTagA = "time_second_abb";

        private static float baseScale = 1;
        private static AndroidJavaClass nativeStopwatch = new AndroidJavaClass("com.melvolor.mahjongcity.NativeStopwatch");
    }
}
