
/*
 * Wraps a single friend identifier in DataDict under the key "friendFBId" for gifting analytics
 * events.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsGiftingData : AnalyticsData
	{
	    #region Public Properties

		public string FriendFBId 
		{ 
			get {return GetValueOrDefault<string>("friendFBId");} 
			set{ DataDict["friendFBId"] = new AnalyticsDataEntry<string>(value);} 
		}
		
		#endregion Public Properties
	}
}
