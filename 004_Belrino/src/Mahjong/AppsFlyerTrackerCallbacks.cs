using UnityEngine;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Receives the AppsFlyer plugin's messages; the plugin finds this object by its name, which
    /// AnalyticsDataDispatcherAF passes to AppsFlyer.init. Conversion data and its errors are
    /// handed on to the AppsFlyerConverter on the same object.
    /// </summary>
    public class AppsFlyerTrackerCallbacks : MonoBehaviour
    {
        public void didReceiveConversionData(string conversionData)
        {
            SendMessage("AFConversionDataReceived", conversionData);
        }

        public void didReceiveConversionDataWithError(string error)
        {
            SendMessage("AFConversionDataErrorReceived", error);
        }
    }
}
