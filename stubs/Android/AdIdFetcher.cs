// Stand-in for the game's Java plugin com.melvolor.mahjongcity.AdIdFetcher: the device's advertising id, generated
// locally once per run, with ad tracking not limited. The asynchronous fetches answer nothing.
using System;

namespace UnityEngine.AndroidPlugins
{
    public static class AdIdFetcher
    {
        public const string ClassName = "com.melvolor.mahjongcity.AdIdFetcher";

        public static readonly string AdId = Guid.NewGuid().ToString();

        internal static void Register()
        {
            AndroidJavaPlugins.Register(ClassName, "fetchAdId", args => AdId);
            AndroidJavaPlugins.Register(ClassName, "fetchIsLimitAdTrackingEnabled", args => false);
        }
    }
}
