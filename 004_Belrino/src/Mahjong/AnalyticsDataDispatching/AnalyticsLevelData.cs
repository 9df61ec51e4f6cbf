
/*
 * Exposes per-level analytics values as typed properties over the DataDict store inherited from
 * AnalyticsData. Each property pairs one fixed camelCase key with one type argument. The getter
 * reads through GetValueOrDefault with that key and type, and the setter replaces whatever sat
 * under the key with a new AnalyticsDataEntry that wraps the value. No property keeps a field of
 * its own, so every value written lives only in DataDict. Several keys (absoluteLevelNumber,
 * teddyGoalTiles, trunksGoalTiles, hash, noScoreHash) are spelled exactly as in
 * AnalyticsLevelProperties.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    /// <summary>
    /// The value-type properties are nullable, so a caller can write null explicitly. Assigning
    /// null still stores a new entry under the key, holding null; it does not take the key out of
    /// DataDict.
    /// </summary>
    public class AnalyticsLevelData : AnalyticsData
    {
        /// <summary>
        /// The getter and setter each repeat the key literal, so both copies must be edited
        /// together. Renaming the property alone leaves the stored key unchanged.
        /// </summary>
        public int? AbsoluteLevelNumber
        {
            get { return GetValueOrDefault<int?>("absoluteLevelNumber"); }
            set { DataDict["absoluteLevelNumber"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? Butterflies
        {
            get { return GetValueOrDefault<int?>("butterflies"); }
            set { DataDict["butterflies"] = new AnalyticsDataEntry<int?>(value); }
        }

        /// <summary>
        /// One of the few string properties in this class. Null and empty strings are both wrapped
        /// and stored exactly as given.
        /// </summary>
        public string RunningFTUE
        {
            get { return GetValueOrDefault<string>("runningFTUE"); }
            set { DataDict["runningFTUE"] = new AnalyticsDataEntry<string>(value); }
        }

        /// <summary>
        /// Contains the number of stars the player graded in this level.
        /// </summary>
        public int? Starred
        {
            get { return GetValueOrDefault<int?>("starred"); }
            set { DataDict["starred"] = new AnalyticsDataEntry<int?>(value); }
        }
        /// <summary>
        /// Contains the number of red stars the player graded in this level.
        /// </summary>
        public int? RedStarCount
        {
            get { return GetValueOrDefault<int?>("redStarCount"); }
            set { DataDict["redStarCount"] = new AnalyticsDataEntry<int?>(value); }
        }
        public int? RedStarTournamentId
        {
            get { return GetValueOrDefault<int?>("redStarTournamentId"); }
            set { DataDict["redStarTournamentId"] = new AnalyticsDataEntry<int?>(value); }
        }
        /// <summary>
        /// A bool? rather than a bool, so three states can be written: true, false or null.
        /// </summary>
        public bool? Won
        {
            get { return GetValueOrDefault<bool?>("won"); }
            set { DataDict["won"] = new AnalyticsDataEntry<bool?>(value); }
        }
        /// <summary>
        /// The only match-goal key in this class is this "Left" count. The matching total key,
        /// matchGoalTiles, belongs to AnalyticsLevelProperties.
        /// </summary>
        public int? MatchGoalTilesLeft
        {
            get { return GetValueOrDefault<int?>("matchGoalTilesLeft"); }
            set { DataDict["matchGoalTilesLeft"] = new AnalyticsDataEntry<int?>(value); }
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

        public int? TeddyGoalTilesLeft
        {
            get { return GetValueOrDefault<int?>("teddyGoalTilesLeft"); }
            set { DataDict["teddyGoalTilesLeft"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? GoldGoalTilesLeft
        {
            get { return GetValueOrDefault<int?>("goldGoalTilesLeft"); }
            set { DataDict["goldGoalTilesLeft"] = new AnalyticsDataEntry<int?>(value); }
        }

        /// <summary>
        /// A float? rather than an int?, so fractional seconds such as 12.5 are stored as written.
        /// </summary>
        public float? TimedSecondsLeft
        {
            get { return GetValueOrDefault<float?>("timedSecondsLeft"); }
            set { DataDict["timedSecondsLeft"] = new AnalyticsDataEntry<float?>(value); }
        }

        public int? MatchesDone
        {
            get { return GetValueOrDefault<int?>("matchesDone"); }
            set { DataDict["matchesDone"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? ContinueCount
        {
            get { return GetValueOrDefault<int?>("continueCount"); }
            set { DataDict["continueCount"] = new AnalyticsDataEntry<int?>(value); }
        }

        public int? Score
        {
            get { return GetValueOrDefault<int?>("score"); }
            set { DataDict["score"] = new AnalyticsDataEntry<int?>(value); }
        }

        /// <summary>
        /// The stored key keeps the exact spelling timeSpendSec.
        /// </summary>
        public float? TimeSpendSec
        {
            get { return GetValueOrDefault<float?>("timeSpendSec"); }
            set { DataDict["timeSpendSec"] = new AnalyticsDataEntry<float?>(value); }
        }

        /// <summary>
        /// The power-up counters come in four kinds (bomb, hint, time, shuffle), each under its own
        /// key. The ...ContinuesUsed group below repeats the same four kinds under separate keys,
        /// so one group never overwrites the other.
        /// </summary>
        public int? BombPowerUpsUsed
        {
            get { return GetValueOrDefault<int?>("bombPowerUpsUsed"); }
            set { DataDict["bombPowerUpsUsed"] = new AnalyticsDataEntry<int?>(value); }
        }


        public int? HintPowerUpsUsed
        {
            get { return GetValueOrDefault<int?>("hintPowerUpsUsed"); }
            set { DataDict["hintPowerUpsUsed"] = new AnalyticsDataEntry<int?>(value); }
        }


        public int? TimePowerUpsUsed
        {
            get { return GetValueOrDefault<int?>("timePowerUpsUsed"); }
            set { DataDict["timePowerUpsUsed"] = new AnalyticsDataEntry<int?>(value); }
        }


        public int? ShufflePowerUpsUsed
        {
            get { return GetValueOrDefault<int?>("shufflePowerUpsUsed"); }
            set { DataDict["shufflePowerUpsUsed"] = new AnalyticsDataEntry<int?>(value); }
        }


        public int? BombContinuesUsed
        {
            get { return GetValueOrDefault<int?>("bombContinuesUsed"); }
            set { DataDict["bombContinuesUsed"] = new AnalyticsDataEntry<int?>(value); }
        }


        public int? HintContinuesUsed
        {
            get { return GetValueOrDefault<int?>("hintContinuesUsed"); }
            set { DataDict["hintContinuesUsed"] = new AnalyticsDataEntry<int?>(value); }
        }


        public int? TimeContinuesUsed
        {
            get { return GetValueOrDefault<int?>("timeContinuesUsed"); }
            set { DataDict["timeContinuesUsed"] = new AnalyticsDataEntry<int?>(value); }
        }


        public int? ShuffleContinuesUsed
        {
            get { return GetValueOrDefault<int?>("shuffleContinuesUsed"); }
            set { DataDict["shuffleContinuesUsed"] = new AnalyticsDataEntry<int?>(value); }
        }

        /// <summary>
        /// Stored as an int?. LevelSeedWinPercentage further down is a float? under a different
        /// key, so the two are written independently.
        /// </summary>
        public int? LevelSeed
        {
            get { return GetValueOrDefault<int?>("levelSeed"); }
            set { DataDict["levelSeed"] = new AnalyticsDataEntry<int?>(value); }
        }

        /// <summary>
        /// The three Used...Boost flags are independent bool? keys. Setting one leaves the others
        /// as they were.
        /// </summary>
        public bool? UsedBombBoost
        {
            get { return GetValueOrDefault<bool?>("usedBombBoost"); }
            set { DataDict["usedBombBoost"] = new AnalyticsDataEntry<bool?>(value); }
        }


        public bool? UsedScoreBoost
        {
            get { return GetValueOrDefault<bool?>("usedScoreBoost"); }
            set { DataDict["usedScoreBoost"] = new AnalyticsDataEntry<bool?>(value); }
        }


        public bool? UsedHighlightBoost
        {
            get { return GetValueOrDefault<bool?>("usedHighlightBoost"); }
            set { DataDict["usedHighlightBoost"] = new AnalyticsDataEntry<bool?>(value); }
        }

        public bool? HasAllItems
        {
            get { return GetValueOrDefault<bool?>("hasAllItems"); }
            set { DataDict["hasAllItems"] = new AnalyticsDataEntry<bool?>(value); }
        }

        /// <summary>
        /// This class enforces no range, so any value is stored unchanged, for example 0.37 or
        /// 37.5.
        /// </summary>
        public float? LevelSeedWinPercentage
        {
            get { return GetValueOrDefault<float?>("levelSeedWinPercentage"); }
            set { DataDict["levelSeedWinPercentage"] = new AnalyticsDataEntry<float?>(value); }
        }

        public bool? RetryThresholdReached
        {
            get { return GetValueOrDefault<bool?>("retryThresholdReached"); }
            set { DataDict["retryThresholdReached"] = new AnalyticsDataEntry<bool?>(value); }
        }

        /// <summary>
        /// Hash and NoScoreHash are plain strings under two separate keys. AnalyticsLevelProperties
        /// uses the same two key spellings.
        /// </summary>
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
