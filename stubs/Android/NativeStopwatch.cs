// Stand-in for the game's Java plugin com.melvolor.mahjongcity.NativeStopwatch: real milliseconds since the system
// started (as the device counts since boot), which neither the clock setting nor Time.timeScale affects.
using System;

namespace UnityEngine.AndroidPlugins
{
    public static class NativeStopwatch
    {
        public const string ClassName = "com.melvolor.mahjongcity.NativeStopwatch";

        public static long GetElapsedMillis() { return Environment.TickCount64; }

        internal static void Register()
        {
            AndroidJavaPlugins.Register(ClassName, "GetElapsedMillis", args => GetElapsedMillis());
        }
    }
}
