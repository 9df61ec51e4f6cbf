/*
 * Adds login details to the base analytics payload, each stored in DataDict under a fixed key as a
 * new AnalyticsDataEntry and read back through GetValueOrDefault.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    public class AnalyticsLoginData : AnalyticsData
    {
        public string ThirdPartyLoginType
        {
            get { return GetValueOrDefault<string>("thirdPartyLoginType"); }
            set { DataDict["thirdPartyLoginType"] = new AnalyticsDataEntry<string>(value); }
        }

        /// <summary>
        /// Nullable, so default(bool?) is null and a stored null stays distinct from an explicit
        /// false.
        /// </summary>
        public bool? AutoLogin
        {
            get { return GetValueOrDefault<bool?>("autoLogin"); }
            set { DataDict["autoLogin"] = new AnalyticsDataEntry<bool?>(value); }
        }

        public string ErrorCode
        {
            get { return GetValueOrDefault<string>("errorCode"); }
            set { DataDict["errorCode"] = new AnalyticsDataEntry<string>(value); }
        }
    }
}
