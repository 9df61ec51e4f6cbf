
/*
 * Exposes a level's setup values as typed properties over the DataDict store inherited from
 * AnalyticsData. It uses the same pattern as AnalyticsLevelData: reads go through
 * GetValueOrDefault with a key and type, and writes store a new AnalyticsDataEntry under that key.
 * It carries goal-tile totals, a time limit, a score threshold, a probability, the level number
 * and two hash strings.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    public class AnalyticsLevelProperties : AnalyticsData
    {
        public int? AbsoluteLevelNumber
        {
            get { return GetValueOrDefault<int?>("absoluteLevelNumber"); }
            set { DataDict["absoluteLevelNumber"] = new AnalyticsDataEntry<int?>(value); }
        }

        /// <summary>
        /// Kept as a string rather than an enum, so any text is accepted and stored as given.
        /// </summary>
        public string LevelType
        {
            get { return GetValueOrDefault<string>("levelType"); }
            set { DataDict["levelType"] = new AnalyticsDataEntry<string>(value); }
        }

        /// <summary>
        /// A float? here, although Score in AnalyticsLevelData is an int?. A value of 1500 is
        /// stored as 1500f.
        /// </summary>
        public float? ThreeStarScore
        {
            get { return GetValueOrDefault<float?>("threeStarScore"); }
            set { DataDict["threeStarScore"] = new AnalyticsDataEntry<float?>(value); }
        }

        public int? MatchGoalTiles
        {
            get { return GetValueOrDefault<int?>("matchGoalTiles"); }
            set { DataDict["matchGoalTiles"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? TeddyGoalTiles
        {
            get { return GetValueOrDefault<int?>("teddyGoalTiles"); }
            set { DataDict["teddyGoalTiles"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? TrunksGoalTiles
        {
            get { return GetValueOrDefault<int?>("trunksGoalTiles"); }
            set { DataDict["trunksGoalTiles"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? GoldGoalTiles
        {
            get { return GetValueOrDefault<int?>("goldGoalTiles"); }
            set { DataDict["goldGoalTiles"] = new AnalyticsDataEntry<int?>(value); }
        }

        /// <summary>
        /// Uses the key timedSeconds, which differs from timedSecondsLeft in AnalyticsLevelData, so
        /// the two values never share a key.
        /// </summary>
        public float? TimedSeconds
        {
            get { return GetValueOrDefault<float?>("timedSeconds"); }
            set { DataDict["timedSeconds"] = new AnalyticsDataEntry<float?>(value); }
        }

        /// <summary>
        /// This class enforces no range, so a value outside 0 to 1 is stored exactly as written.
        /// </summary>
        public float? ZeroBucketProbability
        {
            get { return GetValueOrDefault<float?>("zeroBucketProbability"); }
            set { DataDict["zeroBucketProbability"] = new AnalyticsDataEntry<float?>(value); }
        }

        public string Hash
        {
            get { return GetValueOrDefault<string>("hash"); }
            set { DataDict["hash"] = new AnalyticsDataEntry<string>(value); }
        }
        public string NoScoreHash
        {
            get { return GetValueOrDefault<string>("noScoreHash"); }
            set { DataDict["noScoreHash"] = new AnalyticsDataEntry<string>(value); }
        }
    }
}
