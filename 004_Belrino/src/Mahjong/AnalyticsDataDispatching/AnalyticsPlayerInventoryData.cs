
/*
 * Records the player's gold and heart amounts as int? properties over DataDict under the keys
 * "goldAmount" and "heartAmount". Any integer is stored unchecked.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsPlayerInventoryData : AnalyticsData
	{
	    #region Public Properties

        public int? GoldAmount 
        { 
            get {return GetValueOrDefault<int?>("goldAmount");}
            set{ DataDict["goldAmount"] = new AnalyticsDataEntry<int?>(value);}
        }

        public int? HeartAmount 
        { 
            get {return GetValueOrDefault<int?>("heartAmount");} 
            set{ DataDict["heartAmount"] = new AnalyticsDataEntry<int?>(value);} 
        }
		
		#endregion Public Properties
	}
}
