
/*
 * Holds player identity, experiment, device and locale analytics fields, all as strings in
 * DataDict. Each property reads and writes one literal camelCase key through
 * GetValueOrDefault<string> and AnalyticsDataEntry<string>. The data sent is keyed by those
 * literal strings, not by the property names. Renaming a property leaves its key as it was, while
 * editing a key string changes what is stored.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsPlayerOtherData : AnalyticsData
	{
	    #region Public Properties
        public string AppsFlyerUID 
        { 
            get {return GetValueOrDefault<string>("appsFlyerUID");}
            set{ DataDict["appsFlyerUID"] = new AnalyticsDataEntry<string>(value);}
        }

        /// <summary>
        /// The key "advertizingId" is spelled as written here. A reader looking the field up by key
        /// must use the same spelling.
        /// </summary>
        public string AdvertizingId 
        { 
            get {return GetValueOrDefault<string>("advertizingId");} 
            set{ DataDict["advertizingId"] = new AnalyticsDataEntry<string>(value);} 
        }

        public string FacebookId 
        { 
            get {return GetValueOrDefault<string>("facebookId");} 
            set{ DataDict["facebookId"] = new AnalyticsDataEntry<string>(value);} 
        }

        public string SocialId 
        { 
            get {return GetValueOrDefault<string>("socialId");} 
            set{ DataDict["socialId"] = new AnalyticsDataEntry<string>(value);} 
        }

        public string LinkedCognitoId 
        { 
            get {return GetValueOrDefault<string>("linkedCognitoId");} 
            set{ DataDict["linkedCognitoId"] = new AnalyticsDataEntry<string>(value);} 
        }

        /// <summary>
        /// ExperimentId and ExperimentVariantId are separate keys. Setting one does not set or
        /// clear the other.
        /// </summary>
        public string ExperimentId 
        { 
            get {return GetValueOrDefault<string>("experimentId");}
            set{ DataDict["experimentId"] = new AnalyticsDataEntry<string>(value);}
        }

        public string ExperimentVariantId 
        { 
            get {return GetValueOrDefault<string>("experimentVariantId");}
            set{ DataDict["experimentVariantId"] = new AnalyticsDataEntry<string>(value);}
        }

        public string DeviceInfo 
        { 
            get {return GetValueOrDefault<string>("deviceInfo");}
            set{ DataDict["deviceInfo"] = new AnalyticsDataEntry<string>(value);}
        }

        /// <summary>
        /// Both time fields are plain strings. This class does no formatting or parsing, so the
        /// text the caller passes is stored unchanged.
        /// </summary>
        public string CurrentTimezone 
        { 
            get {return GetValueOrDefault<string>("currentTimezone");}
            set{ DataDict["currentTimezone"] = new AnalyticsDataEntry<string>(value);}
        }

        public string LocalTimestamp 
        { 
            get {return GetValueOrDefault<string>("localTimestamp");} 
            set{ DataDict["localTimestamp"] = new AnalyticsDataEntry<string>(value);}
        }

        /// <summary>
        /// Stored as free text with no check against a fixed list of values.
        /// </summary>
        public string Store 
        { 
            get {return GetValueOrDefault<string>("store");}
            set{ DataDict["store"] = new AnalyticsDataEntry<string>(value);}
        }
        #endregion Public Properties
	}
}
