/*
 * Shows the butterfly tile-set event popup, with collection progress toward the goal, an event
 * countdown and a play button that picks a level. UpdatePopup stores the data that OnEnable then
 * reads, so it has to run before the popup is enabled. OnEnable sets the progress display, hides
 * the ceremony objects once the goal is met, and keeps play disabled behind a spinner until all
 * world data is loaded. OnPlay reuses a cached level or searches randomly for one whose seeds fit
 * the win chance for the current butterfly count and whose features the player has already been
 * introduced to. It then hands that level to the level starter.
 */
using System;
using System.Collections.Generic;
using CommandLibrary;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using utils;

namespace Belrino.Mahjong
{
	public class ButterflyPUData : PopupBase.PopupDataBase
	{
		/// <summary>
		/// Receives the chosen level in OnPlay through ShowPlayPU.
		/// </summary>
		public ILevelStartLocation levelStarter;
		/// <summary>
		/// When true, OnEnable can animate progress up to the stored count instead of only setting
		/// it.
		/// </summary>
		public bool newButterflyProgress;
	}

    public class PopupButterflies : PopupBase
    {
        [SerializeField] private TileSetItem tileSetItem;
		[SerializeField] private Text timeLeftText;
		[SerializeField] private Text description;
		[SerializeField] private Button playButton;
		[SerializeField] private GameObject[] hideAtCeremonyGOs;

        private static readonly float TimeBetweenUpdates = 1f;
        private static readonly string DayShort = "day_short";
		private static readonly string LocTagText = "pu_butterflies_text";

		private float timeUntilUpdate = TimeBetweenUpdates;
		private string dayTag;
		private ButterflyPUData data;

		private static AssetBundleManager BundleManager
		{
			get { return DataFramework.Instance.AssetBundleManager; }
		}

        private void Awake()
        {
			Assert.IsTrue(playButton != null, "playButton != null");
            Assert.IsTrue(timeLeftText != null, "timeLeftText != null");
            Assert.IsTrue(timeLeftText != null, "timeLeftText != null");

			dayTag = ScriptLocalization.Get(DayShort);
        }

		protected override void UpdatePopup(PopupDataBase newData)
		{
			Assert.IsTrue(newData is ButterflyPUData, "data is ButterflyPUData");
			data = (ButterflyPUData)newData;
		}

        void OnEnable()
        {
			// Objects hidden during an earlier completion are shown again before the state is
			// re-evaluated.
			Array.ForEach(hideAtCeremonyGOs, hg => hg.SetActive(true));

			var eventSetting = UserData.Progress.TileSetEvent;
            var eventConfiguration = GameConfig.TileSetEventConfiguration.EventWrapper;

			tileSetItem.LevelStarter = data.levelStarter;
			tileSetItem.TileSetId = eventConfiguration.tileSetID;

			Array.ForEach(hideAtCeremonyGOs, hg => hg.SetActive(true));
			if (data.newButterflyProgress)
			{
				// Animates only when the stored count exceeds what the item shows; otherwise the
				// value is set directly.
				if (eventSetting.ButterflyCount > tileSetItem.Collected)
				{
					tileSetItem.IncreaseProgress(eventSetting.ButterflyCount);
				}
				else
				{
					tileSetItem.SetProgress(eventSetting.ButterflyCount, eventConfiguration.butterflyAmount);
				}
				// At or beyond the goal the ceremony objects are hidden.
				if (eventSetting.ButterflyCount >= eventConfiguration.butterflyAmount)
				{
					Array.ForEach(hideAtCeremonyGOs, hg => hg.SetActive(false));
				}
			}
			else
			{
				tileSetItem.SetProgress(eventSetting.ButterflyCount, eventConfiguration.butterflyAmount);
			}

			description.text = string.Format(ScriptLocalization.Get(LocTagText), tileSetItem.Goal);

			// Play stays disabled until world data is loaded, because OnPlay indexes into
			// AllWorldData.
			playButton.interactable = false;

            // Runs in order: show the spinner, wait for world data, then hide the spinner, enable
            // play and, if the tile-set tutorial is running, step it with the play button.
            CommandQueue cq = new CommandQueue();
            cq.Enqueue(
                Commands.Do(() => popupManager.ShowSpinner = true),
                Commands.Coroutine(() => WaitForWorldDataLoad()),
                Commands.Do(() =>
                {
                    popupManager.ShowSpinner = false;
					playButton.interactable = true;
					
					if(FTUEManager.Instance.IsRunningFTUE<TilesetsFTUE>())
					{
						FTUEManager.Instance.StepCurrentFTUE<TilesetsFTUE>(new TilesetsFTUEData{playButton = playButton});
					}
                })
            );

            StartCoroutine(cq.WaitTillFinished());
        }

        void Update()
        {
            timeUntilUpdate -= Time.deltaTime;
			// Refreshes once a second while event time remains; e.g. 90061 seconds shows 1 day
			// plus "01:01:01", and under a day the day part is omitted.
			if (timeUntilUpdate <= 0f && UserData.Settings.ButterflyEventSecondsLeft > 0f)
			{
				timeUntilUpdate += TimeBetweenUpdates;
				var timeRemaining = new TimeSpan(0, 0, (int)UserData.Settings.ButterflyEventSecondsLeft);
				string leftDays = timeRemaining.Days > 0 ? timeRemaining.Days + dayTag + " " : string.Empty;
				timeLeftText.text = leftDays + timeRemaining.Hours.ToString("00") + ":" +
					timeRemaining.Minutes.ToString("00") + ":" + timeRemaining.Seconds.ToString("00");
			}
			else if (UserData.Settings.ButterflyEventSecondsLeft <= 0f)
			{
				// Once the event time has run out, the countdown is cleared and the popup closes
				// unless the goal was already reached.
				timeLeftText.text = string.Empty;
				if (UserData.Progress.TileSetEvent.ButterflyCount < GameConfig.TileSetEventConfiguration.EventWrapper.butterflyAmount)
				{
					ClosePU(false);
				}
			}
		}

		/// <summary>
		/// A level qualifies only if its seed intervals have enough seeds for the target win chance
		/// and, for each feature it contains, the player's highest level is strictly past the level
		/// at which that feature's tutorial runs.
		/// </summary>
		private static bool HasLevelWinChanceAndFeatures(LevelData level, float targetChance)
		{
			if (level.SeedIntervals.HasWinChanceIntervalEnoughSeeds(targetChance))
			{
				var currentLevel = UserData.Progress.Max;
				bool levelAvailable = !level.Features.HasFlag(LevelData.FeatureFlags.Teddy) || currentLevel > FTUEManager.Instance.GetLevelIndex<TeddyFTUE>();
				levelAvailable &= !level.Features.HasFlag(LevelData.FeatureFlags.Gold) || currentLevel > FTUEManager.Instance.GetLevelIndex<GoldFTUE>();
				levelAvailable &= !level.Features.HasFlag(LevelData.FeatureFlags.Stone) || currentLevel > FTUEManager.Instance.GetLevelIndex<StoneFTUE>();
				levelAvailable &= !level.Features.HasFlag(LevelData.FeatureFlags.SuperStone) || currentLevel > FTUEManager.Instance.GetLevelIndex<SuperStoneFTUE>();
				levelAvailable &= !level.Features.HasFlag(LevelData.FeatureFlags.Time) || currentLevel > FTUEManager.Instance.GetLevelIndex<TimeFTUE>();
				levelAvailable &= !level.Features.HasFlag(LevelData.FeatureFlags.OpaqueSuperEnvelope) || currentLevel > FTUEManager.Instance.GetLevelIndex<OpaqueSuperEnvelopeFTUE>();
				levelAvailable &= !level.Features.HasFlag(LevelData.FeatureFlags.OpaqueEnvelope) || currentLevel > FTUEManager.Instance.GetLevelIndex<OpaqueNormalEnvelopeFTUE>();
				levelAvailable &= !level.Features.HasFlag(LevelData.FeatureFlags.Luggage) || currentLevel > FTUEManager.Instance.GetLevelIndex<TrunkFTUE>();
				return levelAvailable;
			}
			return false;
		}

        public void OnPlay()
        {
			int levelIndex = -1;
			int worldIndex = -1;
			LevelData currentLevel = null;
			// The win chance depends on the current butterfly count and is used both to choose the
			// level and to pick its seed.
			float targetChance = GameConfig.TileSetEventConfiguration.EventWrapper.GetWinPropability(UserData.Progress.TileSetEvent.ButterflyCount);
			// A non-negative cached world index means a level was picked before, and it is reused
			// if it still qualifies.
			if (UserData.Settings.ButterflyCachedWorldIndex >= 0)
			{
				levelIndex = UserData.Settings.ButterflyCachedLevelIndex;
				worldIndex = UserData.Settings.ButterflyCachedWorldIndex;
				try
				{
					currentLevel = BundleManager.AllWorldData[worldIndex].Levels[levelIndex];
					if (!HasLevelWinChanceAndFeatures(currentLevel, targetChance))
					{
						currentLevel = null;
					}
				}
				catch (Exception e)
				{
					// Any lookup failure, such as a cached index out of range, is logged and
					// treated as having no cached level.
					Logger.Log(Logger.LogCode.TileSetEventInvalidCachedLevel, e.Message, "WorldIndex: " + worldIndex + " LevelIndex: " + levelIndex);
					currentLevel = null;
				}
			}

			if (currentLevel == null)
			{
				bool found = false;
				// Worlds are drawn without replacement from a copy. The random range starts at 1
				// and the loop stops at one remaining entry, so the world at position 0 is never
				// tried.
				var worlds = new List<WorldData>(BundleManager.AllWorldData);
				Assert.IsTrue(worlds.Count > 1, "worlds.Count > 1");
				while (worlds.Count > 1 && !found)
				{
					int worldPick = UnityEngine.Random.Range(1, worlds.Count);
					var world = worlds[worldPick];
					var levels = new List<LevelData>(world.Levels);
					worlds.RemoveAt(worldPick);
					// worldIndex is the world's position in the full list, not in the shrinking
					// copy.
					worldIndex = new List<WorldData>(BundleManager.AllWorldData).IndexOf(world);
					while (levels.Count > 0 && !found)
					{
						// Levels within a world are also tried in random order without replacement
						// until one qualifies.
						int levelPick = UnityEngine.Random.Range(0, levels.Count);
						currentLevel = levels[levelPick];
						levels.RemoveAt(levelPick);
						levelIndex = Array.IndexOf(world.Levels, currentLevel);

						found = HasLevelWinChanceAndFeatures(currentLevel, targetChance);
					}
				}

				if (!found)
				{
					Logger.Log(Logger.LogCode.TileSetEventNoLevelFoundForWinChance, string.Empty, "targetChance: " + targetChance);
					// fall back to package 1-3 (maybe we changed win chance in the metrics).
					worldIndex = UnityEngine.Random.Range(1, 4);
					// Integer Random.Range excludes the maximum, so the world above is 1 to 3 and
					// this level is 0 to 59.
					levelIndex = UnityEngine.Random.Range(0, 60);
					currentLevel = BundleManager.AllWorldData[worldIndex].Levels[levelIndex];
				}

				// The pick is cached so that a later play can reuse the same level while it still
				// qualifies.
				UserData.Settings.ButterflyCachedLevelIndex = levelIndex;
				UserData.Settings.ButterflyCachedWorldIndex = worldIndex;
			}

			currentLevel.WorldLevelIndex = new WorldLevelIndex(worldIndex, levelIndex);
			currentLevel.AbsoluteLevelNumber = GameConfig.Worlds.GetAbsoluteLevelIndex(currentLevel.WorldLevelIndex) + 1;
			
			LevelContext levelContext = new LevelContext();
			// The integer range excludes 12, so a level gets 4 to 11 butterflies.
			levelContext.butterflyCount = UnityEngine.Random.Range(4, 12);

			// The seed is drawn for the same win chance that was used to choose the level.
			var seed = currentLevel.SeedIntervals.GetRandomSeedForWinChance(targetChance);
			levelContext.butterflySeed = seed;
			data.levelStarter.ShowPlayPU(currentLevel, levelContext);
        }

        private IEnumerator<CommandDelegate> WaitForWorldDataLoad()
        {
            // Starts the load, then polls IsLoading once per frame until it clears.
            StartCoroutine(BundleManager.LoadAllWorldData());
            while (BundleManager.IsLoading)
            {
                yield return Commands.WaitForFrames(1);
            }
        }
    }
}
