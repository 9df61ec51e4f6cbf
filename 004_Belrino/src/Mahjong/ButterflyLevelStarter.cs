/*
 * Starts a butterfly-event level from the tile-set page and drives the progress bar of the
 * attached card. OnPlay reuses a world and level cached in user settings; if none is cached, it
 * draws a random one for the current win probability and caches it with a random butterfly count.
 * When the loaded butterfly level differs, OnPlay loads its bundle through a command queue that
 * shows a spinner. PreparePlayPu then picks a seed for that win chance and opens the play popup.
 * UpdateProcess returns a command that either animates Item toward the stored butterfly count or
 * just sets it. Item must be assigned before these calls.
 */
using System;
using System.Collections;
using CommandLibrary;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using Belrino.Mahjong.AnalyticsDataDispatching;

namespace Belrino.Mahjong {
	public class ButterflyLevelStarter : MonoBehaviour {
		private const string LocTagButterflyLoading = "button_loading";
		private const string LocTagButterflyPlay = "button_play";

		[SerializeField]
		private TMPro.TextMeshPro playText;

		[SerializeField]
		private PageTilesets page;

		[SerializeField]
		private AllLevelButterflyData butterData;

		public TileSetItem Item { get; set; }

		protected static AnalyticsDataDispatcher Analytics { get { return DataFramework.Instance.AnalyticsDataDispatcher; } }
		protected static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }
		protected static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
		private static AssetBundleManager BundleManager { get { return DataFramework.Instance.AssetBundleManager; } }

		private void OnEnable() {
			playText.text = I2.Loc.ScriptLocalization.Get(LocTagButterflyPlay);
		}

		/// <summary>
		/// Animates only when the stored count exceeds what Item shows. Otherwise it sets the bar
		/// to count/butterflyAmount at once and returns a no-op, so callers can always run the
		/// result. Example: stored 7, shown 5 gives Item.IncreaseProgress(7).
		/// </summary>
		public CommandDelegate UpdateProcess() {
			var progress = UserData.Progress.TileSetEvent;
			var eventData = GameConfig.TileSetEventConfiguration.EventWrapper;

			if (progress.ButterflyCount > Item.Collected) {
				return Item.IncreaseProgress(progress.ButterflyCount);
			} else {
				Item.SetProgress(progress.ButterflyCount, eventData.butterflyAmount);
				return Commands.Do(delegate { });
			}

		}

		private static bool HasLevelWinChanceAndFeatures(LevelData level, float targetChance) {

			if (!level.SeedIntervals.HasWinChanceIntervalEnoughSeeds(targetChance)) return false;

			WorldLevelIndex max = UserData.Progress.Max;
			bool validFeatures = true;
			validFeatures &= !level.Features.HasFlag(LevelData.FeatureFlags.Teddy) || max > FTUEManager.Instance.GetLevelIndex<TeddyFTUE>();
			validFeatures &= !level.Features.HasFlag(LevelData.FeatureFlags.Gold) || max > FTUEManager.Instance.GetLevelIndex<GoldFTUE>();
			validFeatures &= !level.Features.HasFlag(LevelData.FeatureFlags.Stone) || max > FTUEManager.Instance.GetLevelIndex<StoneFTUE>();
			validFeatures &= !level.Features.HasFlag(LevelData.FeatureFlags.SuperStone) || max > FTUEManager.Instance.GetLevelIndex<SuperStoneFTUE>();
			validFeatures &= !level.Features.HasFlag(LevelData.FeatureFlags.Time) || max > FTUEManager.Instance.GetLevelIndex<TimeFTUE>();
			validFeatures &= !level.Features.HasFlag(LevelData.FeatureFlags.OpaqueSuperEnvelope) || max > FTUEManager.Instance.GetLevelIndex<OpaqueSuperEnvelopeFTUE>();
			validFeatures &= !level.Features.HasFlag(LevelData.FeatureFlags.OpaqueEnvelope) || max > FTUEManager.Instance.GetLevelIndex<OpaqueNormalEnvelopeFTUE>();
			validFeatures &= !level.Features.HasFlag(LevelData.FeatureFlags.Luggage) || max > FTUEManager.Instance.GetLevelIndex<TrunkFTUE>();
			return validFeatures;
		}

		public void OnPlay() {

			var levelIndex = -1;
			var worldIndex = -1;
			int butterflyCount = -1;
			// The win probability is looked up from the number of butterflies collected so far.
			float targetChance = GameConfig.TileSetEventConfiguration.EventWrapper.GetWinPropability(UserData.Progress.TileSetEvent.ButterflyCount);
			// A non-negative cached world index means a level was already chosen, so the same
			// level and butterfly count are reused.
			if (UserData.Settings.ButterflyCachedWorldIndex >= 0) {
				// cache
				levelIndex = UserData.Settings.ButterflyCachedLevelIndex;
				worldIndex = UserData.Settings.ButterflyCachedWorldIndex;
			} else {
				// new level
				WorldLevelIndex index = butterData.FetchRandomLevel(targetChance);
				worldIndex = index.worldIndex;
				levelIndex = index.levelIndex;

				// The int overload of Random.Range excludes the upper bound, so the count is 4 to
				// 11.
				butterflyCount = UnityEngine.Random.Range(4, 12);

				// save chosen level & butterfly count
				UserData.Settings.ButterflyCachedLevelIndex = levelIndex;
				UserData.Settings.ButterflyCachedWorldIndex = worldIndex;
				UserData.Settings.ButterflyCachedButterflyCount = butterflyCount;
			}

			string worldName = GameConfig.Worlds[worldIndex].worldName;
			// Reloads only when no butterfly level is loaded or the loaded one has a different
			// world/level index; otherwise the popup opens straight away.
			if (BundleManager.ButterflyLevel == null || BundleManager.ButterflyLevel.WorldLevelIndex.CompareTo(new WorldLevelIndex(worldIndex, levelIndex)) != 0) {
				// Shows the spinner, polls the load each frame, then hides the spinner. It then
				// either shows an error and ends any FTUE, or stamps the loaded level with its
				// index and opens the popup.
				var queue = new CommandQueue();
				queue.Enqueue(
					Commands.Do(() => {
						PopupManager.Instance.ShowSpinner = true;
					}),
					Commands.Coroutine(() => {
						return WaitForWorldDataLoad(worldName, levelIndex);
					}),
					Commands.Do(() => {
						PopupManager.Instance.ShowSpinner = false;
						if (!BundleManager.ButterflyLevelLoaded) {
							PopupManager.Instance.ShowErrorPU();
							Debug.LogAssertion("All worlds bundle load failed");
							FTUEManager.Instance.EndFTUE();
						} else {
							// The loaded level is stamped with its index because the comparison
							// above and PreparePlayPu both read WorldLevelIndex from it.
							BundleManager.ButterflyLevel.WorldLevelIndex = new WorldLevelIndex(worldIndex, levelIndex);
							PreparePlayPu();
						}
					})
				);

				StartCoroutine(queue.WaitTillFinished(true));
			} else {
				PreparePlayPu();
			}
		}

		/// <summary>
		/// Reads the level the bundle manager already holds, so it must run after the load has
		/// finished.
		/// </summary>
		private void PreparePlayPu() {
			var levelData = BundleManager.ButterflyLevel;

			float targetChance = GameConfig.TileSetEventConfiguration.EventWrapper.GetWinPropability(UserData.Progress.TileSetEvent.ButterflyCount);

			// Adds one to the absolute index from the world list; for example, index 41 is stored
			// as level 42.
			levelData.AbsoluteLevelNumber = GameConfig.Worlds.GetAbsoluteLevelIndex(levelData.WorldLevelIndex) + 1;

			var levelContext = new LevelContext() {
				butterflyCount = UserData.Settings.ButterflyCachedButterflyCount
			};
			// The seed comes from the level's seed intervals for the win probability recomputed
			// from the current butterfly count.
			var seed = levelData.SeedIntervals.GetRandomSeedForWinChance(targetChance);
			levelContext.butterflySeed = seed;

			page.ShowPlayPU(levelData, levelContext);
		}

		/// <summary>
		/// Starts the bundle load and yields one-frame waits until ButterflyLevelLoaded is true, so
		/// the next queued step runs only after that.
		/// </summary>
		private System.Collections.Generic.IEnumerator<CommandDelegate> WaitForWorldDataLoad(string worldName, int levelIndex) {
			BundleManager.LoadButterflyLevel(worldName, levelIndex);
			while (!BundleManager.ButterflyLevelLoaded) {
				yield return Commands.WaitForFrames(1);
			}
		}

	}
}
