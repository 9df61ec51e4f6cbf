
/*
 * Holds screen and popup navigation analytics fields as typed properties over DataDict. Each
 * property is bound to one literal camelCase key.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsNavigationData : AnalyticsData
	{
	    #region Public Properties

		public string ScreenName 
		{ 
			get {return GetValueOrDefault<string>("screenName");} 
			set{ DataDict["screenName"] = new AnalyticsDataEntry<string>(value);} 
		}

        public string PopupName 
        { 
            get {return GetValueOrDefault<string>("popupName");}
            set{ DataDict["popupName"] = new AnalyticsDataEntry<string>(value);}
        }

        public bool? IsAutoPu 
        { 
            get {return GetValueOrDefault<bool?>("isAutoPu");}
            // The setter wraps the bool? value, so null is stored as an entry rather than removing
            // "isAutoPu".
            set{ DataDict["isAutoPu"] = new AnalyticsDataEntry<bool?>(value);} }

        /// <summary>
        /// A float? stored as given. No unit conversion happens here, so the caller must supply the
        /// value in whatever unit the key name states.
        /// </summary>
        public float? TimeSinceViewedMs 
        { 
            get {return GetValueOrDefault<float?>("timeSinceViewedMs");}
            set{ DataDict["timeSinceViewedMs"] = new AnalyticsDataEntry<float?>(value);}
        }
		
		#endregion Public Properties
	}
}
