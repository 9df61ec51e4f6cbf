
/*
 * Holds the application version and event id for an analytics event as string properties over
 * DataDict, each under its own literal key.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsVersionData : AnalyticsData
	{
	    #region Public Properties
        public string EventApplicationVersion 
        { 
            get {return GetValueOrDefault<string>("eventApplicationVersion");}
            set{ DataDict["eventApplicationVersion"] = new AnalyticsDataEntry<string>(value);}
        }

        public string EventId 
        { 
            get {return GetValueOrDefault<string>("eventId");} 
            set{ DataDict["eventId"] = new AnalyticsDataEntry<string>(value);} 
        }
        #endregion Public Properties
	}
}
