
/*
 * Holds analytics fields captured at initial load (language, ad-tracking flag, gender and friend
 * count) as typed properties over DataDict. Each getter and setter pair shares one literal key.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsInitialLoadData : AnalyticsData
	{
	    #region Public Properties

		public string GameLanguage 
        { 
            get {return GetValueOrDefault<string>("gameLanguage");} 
            set{ DataDict["gameLanguage"] = new AnalyticsDataEntry<string>(value);} 
        }

        /// <summary>
        /// Stored as AnalyticsDataEntry&lt;bool?&gt;, so null can be written as well as true or
        /// false.
        /// </summary>
        public bool? LimitAdTracking 
        { 
            get {return GetValueOrDefault<bool?>("limitAdTracking");} 
            set{ DataDict["limitAdTracking"] = new AnalyticsDataEntry<bool?>(value);} 
        }

        public string Gender 
        { 
            get {return GetValueOrDefault<string>("gender");}
            set{ DataDict["gender"] = new AnalyticsDataEntry<string>(value);}
        }

        /// <summary>
        /// Read and written with int? under the key "numFriendsPlaying". This class applies no
        /// range check, so any integer is stored as given.
        /// </summary>
        public int? NumFriendsPlaying 
        { 
            get {return GetValueOrDefault<int?>("numFriendsPlaying");} 
            set{ DataDict["numFriendsPlaying"] = new AnalyticsDataEntry<int?>(value);}
        }
		
		#endregion Public Properties
	}
}
