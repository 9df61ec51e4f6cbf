/*
 * Stores player progress as a tree of named Setting children: the highest unlocked world and
 * level, one WorldSetting per world, JSON-encoded id lists for bought pictures, bought frames,
 * played tutorials and owned tile sets, and the butterfly event counters. The unlock methods
 * compare MaxWorld and MaxLevel against gate positions from GameConfig.Worlds, the gate and
 * next-world claims of the current world's collection, and the MaxScore of the level before each
 * gate. They move the frontier when allowed and report the change in a ProgressStruct. The
 * JSON-backed properties parse their string on every read and serialize on every write, so a
 * changed list must be assigned back to be kept.
 */
using System.Collections.Generic;
using UnityEngine.Assertions;
using Belrino;
using Belrino.Extension;
using System.Linq;
using LitJson;
using UnityEngine;
using System;

namespace Belrino.Mahjong
{
	/// <summary>
	/// The settings that are saved as user progress. This contents should be independent of server configuration settings.
	/// </summary>
	public class UserProgress : Setting {

		/// <summary>
		/// Result record of an unlock call; a default instance means no progress. The Has*Progress
		/// getters compare old and new counts filled in by the caller, while the remaining flags
		/// and indexes are set directly.
		/// </summary>
		public struct ProgressStruct {
			private int unlockedLandmarkIndex;

			#region progressProperties
			public bool HasLevelProgress {
				get {
					return this.NewLevelUnlocked || this.NewWorldUnlocked;
				}
			}
			public bool HasStarProgress {
				get {
					return this.StarCountNew > this.StarCountOld;
				}
			}
			/// <summary>
			/// Blue-star progress also requires the leaderboard to allow participation, and it
			/// compares the new star count with the old blue-star count, not the old star count.
			/// </summary>
			public bool HasBlueStarProgress {
				get {
					return DataFramework.Instance.Leaderboard.CanParticipate && this.StarCountNew > this.BlueStarCountOld;
				}
			}
			/// <summary>
			/// Souvenir progress means fewer missing souvenirs than before; for example, old 5 and
			/// new 3 gives true.
			/// </summary>
			public bool HasSouvenireProgress {
				get {
					return this.MissingSouvenireCountNew < this.MissingSouvenireCountOld;
				}
			}
			public bool NewLevelUnlocked { get; set; }
			public bool NewWorldUnlocked { get; set; }
			public bool HasGateProgress { get; set; }
			public int UnlockedGateIndex { get; set; }
			public bool ClosedGateReached { get; set; }
			public bool ClosedGateReachedJustNow { get; set; }
			public bool HasLandmarkProgress { get; set; }
			/// <summary>
			/// Valid indexes are 0 to 5, and a default struct holds 0, which is valid. The setter
			/// stores the value before checking it.
			/// </summary>
			public int UnlockedLandmarkIndex {
				get {
					Assert.IsTrue(this.unlockedLandmarkIndex >= 0 && this.unlockedLandmarkIndex < 6, "unlockedLandmarkIndex >= 0 && unlockedLandmarkIndex < 6");
					return this.unlockedLandmarkIndex;
				}
				set{
					this.unlockedLandmarkIndex = value;
					Assert.IsTrue(value >= 0 && value < 6, "value >= 0 && value < 6");
				}
			}
			public bool PlayedButterFlyLevel { get; set; }
			public bool ButterflyProgress { get; set; }
			public int BlueStarCountOld { get; set; }
			public int StarCountOld { get; set; }
			public int StarCountNew { get; set; }
			public int MissingSouvenireCountOld { get; set; }
			public int MissingSouvenireCountNew { get; set; }

			#endregion

			/// <summary>
			/// Merges another result into this one by OR-ing only the level, world and closed-gate
			/// flags. The asserts require the other result to carry no star, blue-star, souvenir,
			/// gate or landmark progress, since none of those fields are copied.
			/// </summary>
			public void MergeLevelProgress(ProgressStruct other) {
				// the merger does not handle these cases
				Assert.IsTrue(!other.HasBlueStarProgress, "!other.HasBlueStarProgress");
				Assert.IsTrue(!other.HasStarProgress, "!other.HasStarProgress");
				Assert.IsTrue(!other.HasSouvenireProgress, "!other.HasSouvenireProgress");
				Assert.IsTrue(!other.HasGateProgress, "!other.HasGateProgress");
				Assert.IsTrue(!other.HasLandmarkProgress, "!other.HasLandmarkProgress");

				this.NewLevelUnlocked |= other.NewLevelUnlocked;
				this.NewWorldUnlocked |= other.NewWorldUnlocked;
				this.ClosedGateReached |= other.ClosedGateReached;
			}
		}		

		#region members
		private readonly Setting<int> version = new Setting<int>("version", 1);
		private readonly Setting<int> maxWorld = new Setting<int>("maxWorld", 0);
		private readonly Setting<int> maxLevel = new Setting<int>("maxLevel", 0);
		private readonly Setting<bool> tileSetsLevelReached = new Setting<bool>("tileSetsLevelReached", false);
		private readonly SettingsList<WorldSetting> worlds = new SettingsList<WorldSetting>("world");
		/// <summary>
		/// The id lists are stored as JSON strings. Pictures and frames start as an empty array,
		/// played tutorials as an empty string list, and owned tile sets as [0], so tile set 0 is
		/// owned from the start.
		/// </summary>
		private readonly Setting<string> boughtPictures = new Setting<string>("boughtPictures", JsonMapper.ToJson(new int[] {}));
		private readonly Setting<string> boughtFrames = new Setting<string>("boughtFrames", JsonMapper.ToJson(new int[] {}));
		private readonly Setting<string> playedFTUEs = new Setting<string> ("playedFTUEs", JsonMapper.ToJson(new List<string>()));
		private readonly Setting<string> ownedTileSets = new Setting<string> ("ownedTileSets", JsonMapper.ToJson(new int[] {0}));

		/// <summary>
		/// The butterfly event counters form a nested setting group that carries its own name.
		/// </summary>
		private readonly TileSetEventSetting tileSetEvent = new TileSetEventSetting();

		#endregion

		#region constructors

		/// <summary>
		/// Registers each field above as a child of this setting tree; the container itself has an
		/// empty name.
		/// </summary>
		public UserProgress() {
			this.Name = string.Empty;
			this.AddSetting(this.version);
			this.AddSetting(this.maxWorld);
			this.AddSetting(this.maxLevel);
			this.AddSetting(this.tileSetsLevelReached);
			this.AddSetting(this.worlds);
			this.AddSetting(this.boughtPictures);
			this.AddSetting(this.boughtFrames);
			this.AddSetting (this.playedFTUEs);
			this.AddSetting (this.ownedTileSets);
			this.AddSetting (this.tileSetEvent);
		}

		#endregion
		/// <summary>
		/// Returns the last world in list order whose Unlocked flag is set, or the first world when
		/// none is set. The list must hold at least one world.
		/// </summary>
		public WorldSetting CurrentWorld
		{
			get {
				WorldSetting currentWorld = this.worlds [0];
				foreach(WorldSetting world in worlds) {
					if(world.Unlocked)
						currentWorld = world;
				}
				return currentWorld;
			}
		}
		#region properties



		/// <summary>
		/// Both events forward subscriptions to the Changed event of the underlying setting, so
		/// handlers are attached to that setting directly.
		/// </summary>
		public event ChangedEventHandler MaxLevelChanged {
			add {
				this.maxLevel.Changed += value;
			}
			remove {
				this.maxLevel.Changed -= value;
			}
		}

		public event ChangedEventHandler TileSetsLevelReachedChanged {
			add {
				this.tileSetsLevelReached.Changed += value;
			}
			remove {
				this.tileSetsLevelReached.Changed -= value;
			}
		}

		public SettingsList<WorldSetting> Worlds
		{
			get { return this.worlds; }
		}

		public bool TileSetsLevelReached {
			get {
				return this.tileSetsLevelReached.Value;
			}
			set {
				this.tileSetsLevelReached.Value = value;
			}
		}

		/// <summary>
		/// Combines the unlock frontier into one index; UnlockNextLevelOrWorldByLevelWon uses it to
		/// tell whether a won level lies behind the frontier.
		/// </summary>
		public WorldLevelIndex Max
		{
			get { return new WorldLevelIndex (this.MaxWorld, this.MaxLevel); }
		}

		public int Version {
			get { return this.version.Value; }
			set { this.version.Value = value; }
		}

		/// <summary>
		/// Index of max world that has so far been unlocked.
		/// Note that max Level might be increased before max world!
		/// </summary>
		/// <value>Max World.</value>
		public int MaxWorld {
			get { return this.maxWorld.Value; }
			set { this.maxWorld.Value = value; }
		}

		/// <summary>
		/// Index of max level that has so far been unlocked.
		/// Note that max Level might be increased before max world!
		/// </summary>
		/// <value>Max Level.</value>
		public int MaxLevel {
			get { return this.maxLevel.Value; }
			set { this.maxLevel.Value = value; }
		}

		public string BoughtPictures
		{
			get { return this.boughtPictures.Value; }
			set { this.boughtPictures.Value = value; }
		}
		public string BoughtFrames {
			get { return this.boughtFrames.Value; }
			set { this.boughtFrames.Value = value; }
		}

		/// <summary>
		/// Bomb, hint and shuffle share one entry, the PowerUpsFTUE class name, since that tutorial
		/// covers all three. The time power-up uses PowerUpTimeFTUE's name, and other types report
		/// false.
		/// </summary>
		public bool HasPlayedPowerUpFTUE(SpecialType type) {
			switch (type) {
			case SpecialType.Bomb:
			case SpecialType.Hint:
			case SpecialType.Shuffle:
				return PlayedFTUEs.Contains (typeof(PowerUpsFTUE).Name);
			case SpecialType.Time:
				return PlayedFTUEs.Contains (typeof(PowerUpTimeFTUE).Name);
			default:
				return false;
			}
		}

		/// <summary>
		/// Looks up the class name of the tutorial for each boost type; unlisted types report
		/// false.
		/// </summary>
		public bool HasPlayedBoostFTUE(BoostTypes type) {
			switch (type) {
			case BoostTypes.HighlightPlayableTiles:
				return PlayedFTUEs.Contains (typeof(HighlightBoostFTUE).Name);
			case BoostTypes.TwoAdditionalBombs:
				return PlayedFTUEs.Contains (typeof(BombBoostFTUE).Name);
			case BoostTypes.ScoreMultiplier:
				return PlayedFTUEs.Contains (typeof(ScoreBoostFTUE).Name);
			default:
				return false;
			}
		}

		/// <summary>
		/// Ids join the class name and the enum member name, so SpecialType.Bomb gives
		/// "ContinueFTUEBomb". The list is parsed fresh from JSON for each lookup.
		/// </summary>
		public bool GetContinueFTUEPlayedSetting(SpecialType type) {
			List<string> playedFTUEsWork = PlayedFTUEs;
			return playedFTUEsWork.Contains (typeof(ContinueFTUE).Name+type);
		}

		/// <summary>
		/// Works by read-modify-write: PlayedFTUEs returns a newly parsed list, so the change
		/// persists only because that list is assigned back and re-serialized. Clearing an id that
		/// is not present changes nothing.
		/// </summary>
		public void SetContinueFTUEPlayedSetting(SpecialType type, bool played) {
			string id = typeof (ContinueFTUE).Name + type;
			List<string> playedFTUEsWork = PlayedFTUEs;
			if (played) {
				playedFTUEsWork.Add (id);
			} else {
				if(playedFTUEsWork.Contains(id)) {
					playedFTUEsWork.Remove(id);
				}
			}
			PlayedFTUEs = playedFTUEsWork;
		}

		/// <summary>
		/// Uses the same id scheme as the continue tutorials, with the RewardedVideoFTUE class name
		/// and the RewardedVideoType member name.
		/// </summary>
		public bool GetRewardedVideoFTUEPlayedSetting(RewardedVideoType type) {
			List<string> playedFTUEsWork = PlayedFTUEs;
			return playedFTUEsWork.Contains (typeof(RewardedVideoFTUE).Name+type);
		}

		public void SetRewardedFTUEPlayedSetting(RewardedVideoType type, bool played) {
			string id = typeof(RewardedVideoFTUE).Name + type;
			List<string> playedFTUEsWork = PlayedFTUEs;
			if (played) {
				playedFTUEsWork.Add (id);
			} else {
				if(playedFTUEsWork.Contains(id)) {
					playedFTUEsWork.Remove(id);
				}
			}
			PlayedFTUEs = playedFTUEsWork;
		}

		public string PlayedFTUEsJson {
			get{ return this.playedFTUEs.Value; }
			set{ this.playedFTUEs.Value = value; }
		}

		/// <summary>
		/// The getter parses the stored JSON into a new list on every call, so edits to the
		/// returned list are lost unless the list is passed back to the setter.
		/// </summary>
		public List<string> PlayedFTUEs {
			get {
				List<string> playedFTUEsJson = JsonMapper.ToObject<List<string>> (playedFTUEs.Value);
				return playedFTUEsJson;
			}
			set {
				playedFTUEs.Value = JsonMapper.ToJson (value);
			}
		}

		public string OwnedTileSets {
			get {
				return ownedTileSets.Value;
			}
			set {
				ownedTileSets.Value = value;
			}
		}

		/// <summary>
		/// Parses the owned tile set JSON on each call; with the default value, only id 0 returns
		/// true.
		/// </summary>
		public bool HasTileSet(int id)
		{
			int[] tileSetsjson = JsonMapper.ToObject<int[]> (OwnedTileSets);
			return tileSetsjson.ToList ().Contains (id);
		}

		public TileSetEventSetting TileSetEvent {
			get {
				return tileSetEvent;
			}
		}

		#endregion

		#region public methods

		/// <summary>
		/// Claims gates and collectables for every world up to MaxWorld and raises MaxScore to at
		/// least 1 for each level behind the frontier. Earlier worlds get everything. The current
		/// world gets the first gate and collectables 0 to 8 from level 20, the second gate and
		/// collectables 9 to 17 from level 40, and never its next-world claim.
		/// </summary>
		public void UnlockAllProgressBelowMaxLevel() {
			for (int world = 0; world < this.Worlds.Count && world <= this.MaxWorld; ++world) {
				// Example: MaxWorld 1 with MaxLevel 25 gives world 0 all three groups, and gives
				// world 1 only the first gate and collectables 0 to 8.
				if (world < this.MaxWorld || this.MaxLevel >= 20) {
					this.Worlds [world].Collection.GateClaimed = true;
					for (int j = 0; j < 9; ++j) {
						this.Worlds [world].Collection.Collectables [j].Claimed = true;
					}
				}
				if (world < this.MaxWorld || this.MaxLevel >= 40) {
					this.Worlds [world].Collection.SecondGateClaimed = true;
					for (int j = 9; j < 18; ++j) {
						this.Worlds [world].Collection.Collectables [j].Claimed = true;
					}
				}
				if (world < this.MaxWorld) {
					this.Worlds [world].Collection.NextWorldClaimed = true;
					for (int j = 18; j < 27; ++j) {
						this.Worlds [world].Collection.Collectables [j].Claimed = true;
					}
				}
			}

			// The score loop stops at the last existing world. In the max world it stops at level
			// MaxLevel - 1, clamped to the level count, so MaxLevel 25 touches levels 0 to 24 and
			// MaxLevel 0 touches none.
			int maxSoumWorld = System.Math.Min(this.MaxWorld, this.Worlds.Count - 1);
			for (int world = 0; world <= maxSoumWorld; ++world) {
				int maxSoumLevel = world < this.MaxWorld ? this.Worlds [world].Levels.Count - 1 : this.MaxLevel - 1;
				maxSoumLevel = System.Math.Min (maxSoumLevel, this.Worlds [world].Levels.Count - 1);
				for (int level = 0; level <= maxSoumLevel; ++level) {
					// Artificially set maxScore zu 1 in order for the souverniers to be processed.
					this.Worlds [world].Levels [level].MaxScore = System.Math.Max (this.Worlds [world].Levels [level].MaxScore, 1);
				}
			}
		}

		/// <summary>
		/// Only a win on the frontier level or beyond can unlock anything; a win on an earlier
		/// level returns an empty result.
		/// </summary>
		public ProgressStruct UnlockNextLevelOrWorldByLevelWon(int worldIndex, int levelIndex){
			ProgressStruct progress = new ProgressStruct ();

			// check whether level has already been unlocked
			if (this.Max > new WorldLevelIndex (worldIndex, levelIndex))
				return progress;

			// Gate and world transitions are tried first. When they neither advanced nor stopped
			// at a closed gate, the next level opens by one, so MaxLevel 5 becomes 6.
			progress = this.UnlockNextLevelOrWorld ();

			if (!progress.HasLevelProgress && !progress.ClosedGateReached) {
				progress.NewLevelUnlocked = true;
				this.MaxLevel++;
			}
			return progress;
		}



		/// <summary>
		/// Unlocks the next level or world if souvenieres have been retrieved. Takes into account whether maxworld or maxlevel has been reached.
		/// </summary>
		/// <returns>A struct containing the type of progress made and additional arguments for this event</returns>
		public ProgressStruct UnlockNextLevelOrWorld() {
			ProgressStruct progress = new ProgressStruct();
			// Checks run in order: the last level of the current world, then the level before the
			// first gated level, then the level before the second. Only the first match is
			// handled, any other MaxLevel returns an empty result, and Worlds[MaxWorld] must
			// exist.
			if (this.MaxLevel == this.Worlds [this.MaxWorld].Levels.Count - 1) {
				// An unclaimed gate or next-world claim sets ClosedGateReached and leaves the
				// frontier unchanged. A claimed one advances only when the level just before it
				// has a MaxScore above 0. For example, with a first gated index of 20, MaxLevel
				// 19, the gate claimed and level 19 scored, MaxLevel becomes 20.
				if (this.Worlds [this.MaxWorld].Collection.NextWorldClaimed) {
					if (this.Worlds [this.MaxWorld].Levels [this.Worlds [this.MaxWorld].Levels.Count - 1].MaxScore > 0) {
						progress.NewWorldUnlocked = true;
						this.MaxWorld++;
						this.MaxLevel = 0;
					}
				} else {
					progress.ClosedGateReached = true;
				}
			} else if (this.MaxLevel == GameConfig.Worlds.FirstGatedLevelIndex(this.MaxWorld)-1) {
				if (this.Worlds [this.MaxWorld].Collection.GateClaimed) {
					if (this.Worlds [this.MaxWorld].Levels [GameConfig.Worlds.FirstGatedLevelIndex(this.MaxWorld)-1].MaxScore > 0) {
						progress.NewLevelUnlocked = true;
						this.MaxLevel++;
					}
				} else {
					progress.ClosedGateReached = true;
				}
			} else if (this.MaxLevel == GameConfig.Worlds.SecondGatedLevelIndex(this.MaxWorld)-1) {
				if (this.Worlds [this.MaxWorld].Collection.SecondGateClaimed) {
					if (this.Worlds [this.MaxWorld].Levels [GameConfig.Worlds.SecondGatedLevelIndex(this.MaxWorld)-1].MaxScore > 0) {
						progress.NewLevelUnlocked = true;
						this.MaxLevel++;
					}
				} else {
					progress.ClosedGateReached = true;
				}
			}

			return progress;
		}

		/// <summary>
		/// Handles the update of souvenires (new -> old) and shifts 
		/// the gate-claimed and nextworld-claimed settings if needed.
		/// </summary>
		public void HandleSouvenierUpdate() {
			// Handles only worlds 0 and 1 below level 40; later progress returns unchanged.
			if (this.MaxWorld > 1)
				return;
			if (this.MaxLevel >= 40)
				return;
			
			// Example: MaxLevel 25 claims the second gate and collectables 9 to 17 and clears the
			// next-world claim, while MaxLevel 12 claims the first gate and collectables 0 to 8.
			bool beforeGateOne = this.MaxLevel < 20;

			if (beforeGateOne)
				this.Worlds [MaxWorld].Collection.GateClaimed = true;
			else {
				this.Worlds [this.MaxWorld].Collection.SecondGateClaimed = true;
				this.Worlds [this.MaxWorld].Collection.NextWorldClaimed = false; // New world should always be unavailable before gate2
			}

			int start = beforeGateOne ? 0 : 9;
			int end = beforeGateOne ? 8 : 17;

			for (int i = start; i <= end; ++i) {
				this.Worlds [this.MaxWorld].Collection.Collectables [i].Claimed = true;
			}
		}


		/// <summary>
		/// Requires the first gate to be claimed, the level before it to be scored and MaxLevel to
		/// be below the gated index. MaxLevel then jumps straight to that index and
		/// NewLevelUnlocked is set, so MaxLevel 12 with a gate at 20 becomes 20.
		/// </summary>
		public ProgressStruct UnlockFirstGate(){
			ProgressStruct progress = new ProgressStruct ();
			bool levelWasLocked = true;
			if (this.Worlds [MaxWorld].Collection.GateClaimed && this.Worlds [MaxWorld].Levels [GameConfig.Worlds.FirstGatedLevelIndex(MaxWorld)-1].MaxScore > 0 && MaxLevel < GameConfig.Worlds.FirstGatedLevelIndex(MaxWorld)) {
				if (MaxLevel < GameConfig.Worlds.FirstGatedLevelIndex(MaxWorld)) {
					progress.NewLevelUnlocked |= levelWasLocked;
				}
				MaxLevel = GameConfig.Worlds.FirstGatedLevelIndex(MaxWorld);
			}
			return progress;
		}

		/// <summary>
		/// Applies the same rule as UnlockFirstGate to the second gate, using SecondGateClaimed and
		/// SecondGatedLevelIndex.
		/// </summary>
		public ProgressStruct UnlockSecondGate(){
			ProgressStruct progress = new ProgressStruct ();

			bool levelWasLocked = true;
			if (this.Worlds [MaxWorld].Collection.SecondGateClaimed && this.Worlds [MaxWorld].Levels [GameConfig.Worlds.SecondGatedLevelIndex(MaxWorld)-1].MaxScore > 0 && MaxLevel < GameConfig.Worlds.SecondGatedLevelIndex(MaxWorld)) {
				if (MaxLevel < GameConfig.Worlds.SecondGatedLevelIndex(MaxWorld)) {
					progress.NewLevelUnlocked |= levelWasLocked;
				}
				MaxLevel = GameConfig.Worlds.SecondGatedLevelIndex(MaxWorld);
			}
			return progress;
		}

		/// <summary>
		/// Moves to level 0 of the next world when the next-world claim is set, the world's last
		/// level (per GameConfig.Worlds.GetLevelCount) is scored, and MaxLevel is not 0. A frontier
		/// already at level 0 is left alone.
		/// </summary>
		public ProgressStruct UnlockNextWorld(){
			ProgressStruct progress = new ProgressStruct ();
			if (this.Worlds [MaxWorld].Collection.NextWorldClaimed && this.Worlds [MaxWorld].Levels [GameConfig.Worlds.GetLevelCount(MaxWorld)-1].MaxScore > 0 && MaxLevel !=0 ) {
				progress.NewWorldUnlocked = true;
				MaxWorld ++;
				MaxLevel = 0;
			}
			return progress;
		}

		/// <summary>
		/// Sums the per-world star counts over every world in the list, whether unlocked or not.
		/// </summary>
		public int StarCount(){
			int starCount = 0;
			foreach (WorldSetting world in this.Worlds) {
				starCount += world.WorldStarCount ();
			}
			return starCount;
		}

		/// <summary>
		/// Computes the same sum for red stars, with each world counting only those for the given
		/// event id.
		/// </summary>
		public int RedStarCount(int eventId){
			int redStarCount = 0;
			foreach (WorldSetting world in this.Worlds) {
				redStarCount += world.WorldRedStarCount (eventId);
			}
			return redStarCount;
		}

		/// <summary>
		/// Merges purchased ids into the stored lists with Enumerable.Union, which keeps existing
		/// ids first and drops duplicates; stored [0, 3] plus [3, 5] gives [0, 3, 5]. Null goods
		/// leaves everything unchanged, and each list is rewritten only when its incoming id list
		/// is not null or empty.
		/// </summary>
		public void UpdateVirtualGoods(GameConfiguration.Product.Goods goods)
		{
			
			if (goods == null)
				return;
			
			if (!goods.pictureIds.IsNullOrEmpty()) {
				List<int> loadedArray = JsonMapper.ToObject<int[]>(BoughtPictures).Union(goods.pictureIds).ToList();
				BoughtPictures = JsonMapper.ToJson(loadedArray.ToArray());
			}

			if (!goods.frameIds.IsNullOrEmpty()) {
				List<int> loadedArray = JsonMapper.ToObject<int[]>(BoughtFrames).Union(goods.frameIds).ToList();
				BoughtFrames = JsonMapper.ToJson(loadedArray.ToArray());
			}
				
			if (!goods.tileSetIds.IsNullOrEmpty()) {
				List<int> loadedArray = JsonMapper.ToObject<int[]>(OwnedTileSets).Union(goods.tileSetIds).ToList();
				OwnedTileSets = JsonMapper.ToJson(loadedArray.ToArray());
			}
		}
		#endregion
	}
}
