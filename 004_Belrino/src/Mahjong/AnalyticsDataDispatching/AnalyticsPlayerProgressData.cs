
/*
 * Wraps one int? level number in DataDict under the key "progressAbsoluteLevel" for player
 * progress analytics.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsPlayerProgressData : AnalyticsData
	{
        #region Public Properties
        public int? ProgressAbsoluteLevel 
        { 
            get {return GetValueOrDefault<int?>("progressAbsoluteLevel");} 
            set{ DataDict["progressAbsoluteLevel"] = new AnalyticsDataEntry<int?>(value);} 
        }
        #endregion Public Properties
	}
}
