
/*
 * Exposes friend-invite analytics fields as typed properties over DataDict. Each getter and setter
 * pair shares one literal key, so the getter only finds what its own setter wrote. Counts and
 * flags use nullable types, so null can be assigned and stored like a string.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsFriendInviteData : AnalyticsData
	{
	    #region Public Properties

		/// <summary>
		/// Stored as AnalyticsDataEntry&lt;int?&gt;, and read back with the same int? type
		/// argument. If the two type arguments were changed apart, the stored entry and the read
		/// would no longer agree.
		/// </summary>
		public int? InviteCount 
        { 
            get {return GetValueOrDefault<int?>("inviteCount");} 
            set{ DataDict["inviteCount"] = new AnalyticsDataEntry<int?>(value);} 
        }

        public string InvitePopupStack 
        { 
            get {return GetValueOrDefault<string>("invitePopupStack");} 
            set{ DataDict["invitePopupStack"] = new AnalyticsDataEntry<string>(value);} 
        }

        public bool? InviteIsAutoPu 
        { 
            get {return GetValueOrDefault<bool?>("inviteIsAutoPu");} 
            set{ DataDict["inviteIsAutoPu"] = new AnalyticsDataEntry<bool?>(value);} 
        }

        public string InviteDetails 
        { 
            get {return GetValueOrDefault<string>("inviteDetails");} 
            set{ DataDict["inviteDetails"] = new AnalyticsDataEntry<string>(value);} 
        }
		
		#endregion Public Properties
	}
}
