/*
 * Holds the optional analytics fields of a comeback-reward claim as typed properties over the
 * DataDict inherited from AnalyticsData, each stored under its own string key and read back
 * through GetValueOrDefault.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    public class AnalyticsComebackData : AnalyticsData
    {
        /// <summary>
        /// Each setter replaces the whole entry for its key, so assigning null stores an entry
        /// holding null rather than removing the key.
        /// </summary>
        public float? DaysSinceLastSeenDay { get { return this.GetValueOrDefault<float?>("daysSinceLastseenDay"); } set { this.DataDict["daysSinceLastseenDay"] = new AnalyticsDataEntry<float?>(value); } }

		public int? DaysClaimed { get { return this.GetValueOrDefault<int?>("daysClaimed"); } set { this.DataDict["daysClaimed"] = new AnalyticsDataEntry<int?>(value); } }

		public bool? IsInStreak { get { return this.GetValueOrDefault<bool?>("isInStreak"); } set { this.DataDict["isInStreak"] = new AnalyticsDataEntry<bool?>(value); } }

        public bool? WatchedAd { get { return this.GetValueOrDefault<bool?>("watchedAd"); } set { this.DataDict["watchedAd"] = new AnalyticsDataEntry<bool?>(value); } }

		public bool? ReachedGift { get { return this.GetValueOrDefault<bool?>("reachedGift"); } set { this.DataDict["reachedGift"] = new AnalyticsDataEntry<bool?>(value); } }
    }
}
