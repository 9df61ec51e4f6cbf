
/*
 * Records which scene was loaded and how long loading took, as typed properties over DataDict.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsSceneLoadingData : AnalyticsData
	{
	    #region Public Properties

		public string LoadedSceneName 
        { 
            get {return GetValueOrDefault<string>("loadedSceneName");} 
            set{ DataDict["loadedSceneName"] = new AnalyticsDataEntry<string>(value);} 
        }

        /// <summary>
        /// A double? stored as given under "loadedInSeconds". The caller must measure the time in
        /// seconds.
        /// </summary>
        public double? LoadedInSeconds 
        { 
            get {return GetValueOrDefault<double?>("loadedInSeconds");} 
            set{ DataDict["loadedInSeconds"] = new AnalyticsDataEntry<double?>(value);} 
        }
		
		#endregion Public Properties
	}
}
