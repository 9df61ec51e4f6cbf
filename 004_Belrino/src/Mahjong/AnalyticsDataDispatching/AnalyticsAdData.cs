
/*
 * Holds the fields of an ad analytics event as typed string properties stored in the base class's
 * DataDict. Each getter reads its camelCase key through GetValueOrDefault<string>. Each setter
 * stores a new AnalyticsDataEntry<string> under that same key.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsAdData : AnalyticsData
	{
	    #region Public Properties
        public string AdType 
        { 
            get {return GetValueOrDefault<string>("adType");}
            // Assigning through the indexer replaces any entry already under "adType". A null
            // value is still stored, wrapped in an entry, rather than removing the key.
            set{ DataDict["adType"] = new AnalyticsDataEntry<string>(value);}
        }

        public string AdRewardType 
        { 
            get {return GetValueOrDefault<string>("adRewardType");} 
            set{ DataDict["adRewardType"] = new AnalyticsDataEntry<string>(value);} 
        }

        public string AdMessage 
        { 
            get {return GetValueOrDefault<string>("adMessage");}
            set{ DataDict["adMessage"] = new AnalyticsDataEntry<string>(value);}
        }

        public string ClassName 
        { 
            get {return GetValueOrDefault<string>("className");}
            set{ DataDict["className"] = new AnalyticsDataEntry<string>(value);}
        }
        #endregion Public Properties
	}
}
