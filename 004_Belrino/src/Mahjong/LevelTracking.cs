/*
 * Collects per-level play statistics and sends them as analytics events when a level starts and
 * ends. LevelStarted copies the progress, model and level data into fields, fires a level-started
 * event and, outside butterfly levels, a level-properties event, then marks the level as running.
 * While the level runs, Update adds elapsed time to the shared TrackingData, which also gathers
 * continue and power-up counts reported by outside callers. LevelCompleted reads those fields and
 * counters to fire a won, lost or cancelled event, so it needs a prior LevelStarted. ResetValues
 * clears the per-level state between levels.
 */
using System.Linq;
using Opencoding.Console;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class LevelTracking
	{
		/// <summary>
		/// The -1 and null starting values act as "not set" markers, and CheckAssertions tests for
		/// them.
		/// </summary>
		private UserProgress progress = null;
		private GameModel levelModel = null;
		private int worldIndex = -1;
		private int levelIndex = -1;
		/// <summary>
		/// Zero-based: UpdateData stores AbsoluteLevelNumber minus one, and the events add the one
		/// back, so level number 12 is stored as 11 and reported as 12.
		/// </summary>
		private int absoluteLevelIndex = -1;
		private float threeStarScore = -1f;
		/// <summary>
		/// Set only by LevelStarted and cleared by ResetValues; while it is false, Update adds no
		/// running time.
		/// </summary>
		private bool levelIsRunning = false;
		private float levelSeedWinPercentage;
		private bool retryThresholdReached = false;

	    /// <summary>
	    /// Reported as a string in the level-properties event and chosen in UpdateData from the
	    /// level data.
	    /// </summary>
	    private enum LevelHardnessType
	    {
	        Regular,
	        Hard,
            HiddenHard
	    }

	    private LevelHardnessType levelType;


		/// <summary>
		/// Replaced with a fresh instance by ResetValues, so counts from one level don't carry into
		/// the next.
		/// </summary>
		private TrackingData levelTrackingData = new TrackingData ();

	    private static AnalyticsDataDispatcher Analytics
	    {
	        get { return DataFramework.Instance.AnalyticsDataDispatcher; }
	    }

		/// <summary>
		/// Callers may pass a larger amount to add several continues at once; the total is sent in
		/// the completion event.
		/// </summary>
		public void IncreaseContinueCount(int amount = 1)
        {
            levelTrackingData.ContinueCount += amount;
		}

		private void IncreaseRunningtime(float deltaTime)
		{
			levelTrackingData.RunningTime += deltaTime;
		}

	    /// <summary>
	    /// Must run before either event is built, because both events index progress by worldIndex
	    /// and levelIndex.
	    /// </summary>
	    private void UpdateData(UserProgress newProgress, GameModel newLevelModel, float newLevelSeedWinPercentage, bool newRetryThresholdReached, LevelData levelData)
		{
			progress = newProgress;
			levelModel = newLevelModel;
			levelIndex = levelData.WorldLevelIndex.levelIndex;
			worldIndex = levelData.WorldLevelIndex.worldIndex;
			absoluteLevelIndex = levelData.AbsoluteLevelNumber - 1;
            levelSeedWinPercentage = newLevelSeedWinPercentage;
	    	retryThresholdReached = newRetryThresholdReached;
			threeStarScore = levelData.ThirdStarScore;

		    // IsHard takes precedence over MinRetryCount. For example, IsHard false with
		    // MinRetryCount 2 gives HiddenHard, while IsHard true gives Hard whatever the retry
		    // count is.
		    levelType = LevelHardnessType.Regular;
            if (levelData.IsHard)
		        levelType = LevelHardnessType.Hard;
            else if (levelData.MinRetryCount > 0)
                levelType = LevelHardnessType.HiddenHard;

			CheckAssertions ();
		}

		/// <summary>
		/// Leaves levelIndex, levelSeedWinPercentage and retryThresholdReached as they are; the
		/// next LevelStarted overwrites them.
		/// </summary>
		public void ResetValues()
		{
			progress = null;
			levelModel = null;
			worldIndex = -1;
			absoluteLevelIndex = -1;
			threeStarScore = -1f;
		    levelType = LevelHardnessType.Regular;
            levelIsRunning = false;
			levelTrackingData = new TrackingData ();
		}

		public void IncreasePowerUpsUsage(SpecialType type)
		{
			levelTrackingData.IncreasePowerUpUsed (type);
		}

        /// <summary>
        /// Stores the level state first, then fires the events, and only at the end starts the
        /// running-time clock.
        /// </summary>
        public void LevelStarted(UserProgress progress, LevelContext context, GameModel model, float levelSeedWinPercentage, bool retryThresholdReached, LevelData levelData)
		{
            UpdateData(progress, model, levelSeedWinPercentage, retryThresholdReached, levelData);
            CheckAssertions ();

            // Any butterflies in the context make this a butterfly level. These levels get no
            // collectable check, no hashes and no level-properties event.
            bool butterflyLevel = context.butterflyCount > 0;

            AnalyticsLevelData data = new AnalyticsLevelData
            {
                AbsoluteLevelNumber = absoluteLevelIndex + 1,
                Butterflies = context.butterflyCount,
                Starred = progress.Worlds[worldIndex].Levels[levelIndex].StarCount,
                Won = progress.Worlds[worldIndex].Levels[levelIndex].MaxScore > 0,
                LevelSeed = model.Seed,
                LevelSeedWinPercentage = levelSeedWinPercentage,
                UsedBombBoost = model.Boosters.HasFlag(BoostTypes.TwoAdditionalBombs),
                UsedScoreBoost = model.Boosters.HasFlag(BoostTypes.ScoreMultiplier),
                UsedHighlightBoost = model.Boosters.HasFlag(BoostTypes.HighlightPlayableTiles),
                RetryThresholdReached = retryThresholdReached,
                RunningFTUE = FTUEManager.Instance.GetCurrentFTUEName()
            };

            if (!butterflyLevel)
            {
                data.HasAllItems =
                    DataFramework.Instance.AssetBundleManager.CurrentWorldData.AcquirableCollectables(levelIndex)
                        .All(c => progress.Worlds[worldIndex].Collection.Collectables[c].Claimed);

                // Both hashes join the current world's first hash with one of the level's hashes:
                // the level's first hash for Hash and its second for NoScoreHash.
                data.Hash = DataFramework.Instance.AssetBundleManager.CurrentWorldData.Hashes[0] + levelData.Hashes[0];
                data.NoScoreHash = DataFramework.Instance.AssetBundleManager.CurrentWorldData.Hashes[0] + levelData.Hashes[1];
            }

            Analytics.FireLevelStarted(data, AnalyticsFireMode.Instant);

	        if (!butterflyLevel)
	        {
                var properties = new AnalyticsLevelProperties
                {
                    AbsoluteLevelNumber = absoluteLevelIndex + 1,
                    ZeroBucketProbability = levelData.ZeroBucketProbability,
                    LevelType = levelType.ToString(),
                    ThreeStarScore = threeStarScore,
                    GoldGoalTiles = levelData.GoalDefinition.GoldenTilesToClear,
                    TeddyGoalTiles = levelData.GoalDefinition.TeddyTilesToClear,
                    TrunksGoalTiles = levelData.GoalDefinition.TrunksToPack,
                    MatchGoalTiles = levelData.GoalDefinition.FaceTilesToClear,
                    TimedSeconds = levelData.GoalDefinition.TimedSecondsToClear,
                    Hash =  DataFramework.Instance.AssetBundleManager.CurrentWorldData.Hashes[0] + levelData.Hashes[0],
                    NoScoreHash = DataFramework.Instance.AssetBundleManager.CurrentWorldData.Hashes[0] + levelData.Hashes[1]
                };

	            Analytics.FireLevelProperties(properties, AnalyticsFireMode.Instant);
	        }

            // From here on, each Update call adds its passed time to the level's RunningTime.
            levelIsRunning = true;
        }

        /// <summary>
        /// Relies on the fields set by LevelStarted; it doesn't clear levelIsRunning, so running
        /// time keeps growing until ResetValues is called.
        /// </summary>
        public void LevelCompleted(LevelCompletedResultState state, LevelContext context, GameModel model, LevelData levelData)
		{
			CheckAssertions ();
            
            bool butterflyLevel = context.butterflyCount > 0;

            // Goal tiles left are read from the model stored at level start, but score, matches
            // and seed come from the model passed in. Continue counts per power-up are read from
            // static members of the power-up classes rather than from levelTrackingData.
            AnalyticsLevelData data = new AnalyticsLevelData
            {
                Butterflies = context.butterflyCount,
				AbsoluteLevelNumber = absoluteLevelIndex + 1,
				Starred = progress.Worlds[worldIndex].Levels[levelIndex].StarCount,
				RedStarCount = progress.Worlds[worldIndex].Levels[levelIndex].RedStarCount,
				RedStarTournamentId = progress.Worlds[worldIndex].Levels[levelIndex].RedStarTournamentId,
				MatchGoalTilesLeft = levelModel.MatchGoalTilesLeft,
				TeddyGoalTilesLeft = levelModel.TeddyGoalTilesLeft,
				GoldGoalTilesLeft = levelModel.GoldGoalTilesLeft,
                TrunksGoalTiles = levelModel.TrunksLeft, 
				TimedSecondsLeft = levelModel.TimedSecondsLeft,
				MatchesDone = model.MatchesDone,
				ContinueCount = levelTrackingData.ContinueCount,
				Score = model.GameScore,
				TimeSpendSec = levelTrackingData.RunningTime, 
                RunningFTUE = FTUEManager.Instance.GetCurrentFTUEName(),
                LevelSeed = model.Seed,
                LevelSeedWinPercentage = levelSeedWinPercentage,
				BombPowerUpsUsed = levelTrackingData.GetPowerUpUseCount (SpecialType.Bomb),
				HintPowerUpsUsed = levelTrackingData.GetPowerUpUseCount (SpecialType.Hint),
				TimePowerUpsUsed = levelTrackingData.GetPowerUpUseCount (SpecialType.Time),
				ShufflePowerUpsUsed = levelTrackingData.GetPowerUpUseCount (SpecialType.Shuffle),
				BombContinuesUsed = PowerUpBomb.ContinuesUsed,
				HintContinuesUsed = PowerUpHint.ContinuesUsed,
				TimeContinuesUsed = PowerUpTime.ContinuesUsed,
				ShuffleContinuesUsed = PowerUpShuffle.ContinuesUsed,
                UsedBombBoost = model.Boosters.HasFlag(BoostTypes.TwoAdditionalBombs),
                UsedScoreBoost = model.Boosters.HasFlag(BoostTypes.ScoreMultiplier),
                UsedHighlightBoost = model.Boosters.HasFlag(BoostTypes.HighlightPlayableTiles),
                RetryThresholdReached = retryThresholdReached
            };
            if (!butterflyLevel)
            {
                data.HasAllItems =
                    DataFramework.Instance.AssetBundleManager.CurrentWorldData.AcquirableCollectables(levelIndex)
                        .All(c => progress.Worlds[worldIndex].Collection.Collectables[c].Claimed);
                data.Hash = DataFramework.Instance.AssetBundleManager.CurrentWorldData.Hashes[0] + levelData.Hashes[0];
                data.NoScoreHash = DataFramework.Instance.AssetBundleManager.CurrentWorldData.Hashes[0] + levelData.Hashes[1];
            }

			// States other than Won, Lost and Cancelled fire no level event, but daily challenge
			// progress is still tracked below.
			switch (state)
			{
				case LevelCompletedResultState.Won:
                        Analytics.FireLevelWon(data, AnalyticsFireMode.Instant);
						// Butterfly levels aren't TS dependent
						if (context.IsButterlyLevel)
						{
                            // Tile-set progress is built from the butterflies the model collected.
                            // It depends on context.IsButterlyLevel, not on the butterfly count
                            // tested above.
                            Analytics.FireTileSetProgress(Analytics.GenerateTileSetData(model.ButterfliesCollected), AnalyticsFireMode.Instant);
						}
					break;
				case LevelCompletedResultState.Lost:
                        Analytics.FireLevelLost(data, AnalyticsFireMode.Instant);
					break;
				case LevelCompletedResultState.Cancelled:
                        Analytics.FireLevelCancelled(data, AnalyticsFireMode.Instant);
					break;
			}
            DataFramework.Instance.Challenges.TrackDailyChallengeProgresses();
        }

		/// <summary>
		/// Expected to be called every frame with the elapsed seconds; it does nothing until a
		/// level has started.
		/// </summary>
		public void Update(float passedTime)
		{
			if (levelIsRunning)
			{
				IncreaseRunningtime (passedTime);
			}
		}

		/// <summary>
		/// Checks only the fields that UpdateData fills from its inputs. The hardness type and the
		/// three-star score are not checked.
		/// </summary>
		private void CheckAssertions()
		{
			Assert.IsTrue (progress != null, "progress != null");
			Assert.IsTrue (levelModel != null, "model != null");
			Assert.IsFalse (worldIndex == -1, "worldIndex == -1");
			Assert.IsFalse (levelIndex == -1, "levelIndex == -1");
			Assert.IsFalse (absoluteLevelIndex == -1, "absoluteLevelIndex == -1");
		}
	}
}
