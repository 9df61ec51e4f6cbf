/*
 * Plays levels through the GameController of the loaded MahjongScene. StartScene sets up the
 * framework over a data folder and a save folder from NewFolder, runs the engine, loads the scene
 * and returns its controller. Each test then starts a level with a LevelContext whose seeds fix
 * the deal. It drives play by tapping named tile objects or calling controller handlers, and moves
 * time on with Startup.Run. HandInWorld fills the current world of the AssetBundleManager by
 * reflection, and the win test's gift checks read that world. Dispose stops the framework between
 * tests.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Belrino.Mahjong;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Game
{
	/// <summary>
	/// A level played in the game scene through GameController, as the level map starts it.
	/// </summary>
	[Collection("Engine")]
	public class GameControllerTests : System.IDisposable
	{
		public void Dispose()
		{
			Belrino.Tests.Data.DataFrameworkSetup.Stop();
		}

		/// <summary>
		/// The game scene over the shipped data, or over the given data folder.
		/// </summary>
		internal static GameController StartScene(string dataFolder = null)
		{
			// A null dataFolder falls back to the repository's 004_Belrino/Data folder.
			Startup.Setup(dataFolder ?? Belrino.Tests.Data.DataFrameworkSetup.RepoFile("004_Belrino/Data"), Belrino.Tests.Data.DataFrameworkSetup.NewFolder("game"));
			Assert.NotNull(DataFramework.Instance);
			// The runs before and after loading the scene give the engine frames to set up before
			// MahjongSceneManager.Instance is read.
			Startup.Run(1f);
			Engine.LoadScene("MahjongScene");
			Startup.Run(0.5f);
			return MahjongSceneManager.Instance.GameController;
		}

		/// <summary>
		/// The world's data, as its asset bundle would have loaded it for the map.
		/// </summary>
		static void HandInWorld(params LevelData[] levels)
		{
			var world = ScriptableObject.CreateInstance<WorldData>();
			world.Levels = levels;
			// These private fields are set by reflection. Each level gets an empty list of
			// acquirable collectables, the first gate gets an array holding 0, and there is one
			// barrier collection whose hit list is 1.
			typeof(WorldData).GetField("acquirableCollectables", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(world, levels.Select(l => new AquireableCollectibleData { acquirableCollectables = new List<int>() }).ToArray());
			typeof(WorldData).GetField("collectablesForFirstGate", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(world, new[] { 0 });
			typeof(WorldData).GetField("barrierCollections", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(world, new[] { new BarrierCollection { hitList = new[] { 1 } } });
			// The finished world is handed to the AssetBundleManager that DataFramework.Instance
			// holds, so later code reads it as the current world.
			typeof(AssetBundleManager).GetProperty("CurrentWorldData").SetValue(DataFramework.Instance.AssetBundleManager, world);
		}

		[Fact]
		public void LevelIsPlayedByTapsToTheWinPopup()
		{
			var controller = StartScene();
			var level = Resources.Load<LevelData>("Levels/Paris_01");
			HandInWorld(level, Resources.Load<LevelData>("Levels/Paris_02"), Resources.Load<LevelData>("Levels/Paris_03"));
			// Seed 3 fixes the deal, so the six tiles and the tap order below hold for this level
			// on every run.
			controller.StartLevel(level, new LevelContext { testSeed = new Seed { seed = 3 } });
			Startup.Run(0.5f);
			Assert.Equal(6, controller.Model.Tiles.Count());

			// Three taps lead to one match, so one of the first two taps only moved the selection.
			Assert.True(Engine.Tap("Tile_8_1_0"));
			Assert.True(Engine.Tap("Tile_4_1_0"));
			Assert.True(Engine.Tap("Tile_12_1_0"));
			Assert.Equal(1, controller.Model.MatchesDone);
			// The four remaining taps are expected to clear the board; each tile name is passed as
			// the assertion message, so a failed tap names its tile.
			foreach (var tile in new[] { "Tile_6_1_0", "Tile_10_1_0", "Tile_8_1_0", "Tile_8_5_0" })
			{
				Assert.True(Engine.Tap(tile), tile);
			}
			Assert.Equal(GameState.Won, controller.Model.State);
			// Three seconds let the win popup open before the screen is read.
			Startup.Run(3f);
			Assert.Contains("Win", Startup.Screen());
			var progress = DataFramework.Instance.UserData.Progress;
			// Winning the first level moves the progress maximum to world 0, level 1, and stores
			// as many stars as the final score earns, at least one.
			Assert.Equal(new WorldLevelIndex(0, 1), progress.Max);
			Assert.Equal(level.GetStarsForScore(controller.Model.GameScore), progress.Worlds[0].Levels[0].StarCount);
			Assert.True(progress.Worlds[0].Levels[0].StarCount > 0);

			var world = DataFramework.Instance.AssetBundleManager.CurrentWorldData;
			// CreateLevelGift is called twice, differing only in its last argument. With 0 it
			// gives collectable 0; with 1 it gives a LevelWon2 gift holding goods but no
			// collectables.
			var first = level.CreateLevelGift(world, progress.Worlds[0].Collection, 0, new UserProgress.ProgressStruct { NewLevelUnlocked = true }, 1, 0);
			Assert.Equal(new[] { 0 }, first.collectables);
			var second = level.CreateLevelGift(world, progress.Worlds[0].Collection, 0, new UserProgress.ProgressStruct { NewLevelUnlocked = true }, 1, 1);
			Assert.Equal(GiftType.LevelWon2, second.giftType);
			Assert.Empty(second.collectables);
			Assert.True(second.goods.GetAllGoods().Sum(g => g.count) > 0);
		}

		[Fact]
		public void TimedLevelRunsOutIntoContinueThenFail()
		{
			var controller = StartScene();
			var level = Resources.Load<LevelData>("Levels/Paris_03");
			// Running one second past TimedSecondsToClear makes the time run out, and the continue
			// offer is expected on screen.
			controller.StartLevel(level, new LevelContext { butterflySeed = new Seed { seed = 3 }, butterflyCount = 1 });
			Startup.Run(level.GoalDefinition.TimedSecondsToClear + 1);
			Assert.True(controller.Model.TimeIsUp);
			Assert.Contains("Continue", Startup.Screen());

			// Accepting with a Time power-up resumes play with input unblocked. Its
			// TimePowerUpSeconds then run out as well, and declining leads to the fail screen.
			controller.OnContinueAccepted(SpecialType.Time);
			Assert.Equal(GameState.Ongoing, controller.Model.State);
			Assert.False(controller.BlockInput);
			Startup.Run(controller.Model.TimePowerUpSeconds + 1);
			Assert.True(controller.Model.TimeIsUp);

			controller.OnContinueDeclined();
			Startup.Run(1f);
			Assert.Contains("Fail", Startup.Screen());
		}

		[Fact]
		public void BoostsApplyAtStartAndPowerUpsChangeTheBoard()
		{
			var controller = StartScene();
			var level = Resources.Load<LevelData>("Levels/Paris_02");
			// The three boosts are combined as flags: two bomb tiles are expected at start, and a
			// combo duration multiplier above 1.
			var boosts = BoostTypes.TwoAdditionalBombs | BoostTypes.HighlightPlayableTiles | BoostTypes.ScoreMultiplier;
			controller.StartLevel(level, new LevelContext { butterflySeed = new Seed { seed = 5 }, butterflyCount = 1, boosts = boosts });
			var model = controller.Model;
			Assert.Equal(2, model.Tiles.OfType<BombSpecialTileModel>().Count());
			Assert.True(model.ComboDurationMultiplier > 1f);

			int tiles = model.Tiles.Count();
			controller.OnSpecialButtonClicked((int)SpecialType.Bomb);
			// One bomb use removes BombMatchesAmount matches of two tiles each and adds score.
			Assert.Equal(tiles - 2 * BombSpecialTileModel.BombMatchesAmount, model.Tiles.Count());
			Assert.True(model.GameScore > 0);

			controller.OnSpecialButtonClicked((int)SpecialType.Shuffle);
			Startup.Run(2f);
			// After two seconds for the shuffle, each model tile must have exactly one TileView,
			// and that view must sit at the tile's position.
			Assert.All(model.Tiles, t => Assert.Equal(t.Bounds.Position, Object.FindObjectsOfType<TileView>().Single(v => v.Model == t).Bounds.Position));
		}

		[Fact]
		public void PowerUpBarUsesAnOwnedOneAndBuysOneWithGold()
		{
			var controller = StartScene();
			controller.StartLevel(Resources.Load<LevelData>("Levels/Paris_02"), new LevelContext { butterflySeed = new Seed { seed = 5 }, butterflyCount = 1 });
			var bar = Object.FindObjectOfType<PowerUpManager>();
			var consumables = DataFramework.Instance.UserData.Consumables;

			// One owned Shuffle is spent first, leaving 0. The Bomb, not owned, is then bought
			// with gold and used at once, so its count stays 0 while gold falls and tiles go.
			consumables.AddPowerUpAmount(SpecialType.Shuffle, 1, true);
			bar.OnPowerUpButtonPressed(Object.FindObjectOfType<PowerUpShuffle>());
			Assert.Equal(0, consumables.GetPowerUpAmount(SpecialType.Shuffle));

			int tiles = controller.Model.Tiles.Count();
			consumables.Gold = 1000;
			Startup.Run(1.5f);
			bar.OnPowerUpButtonPressed(bar.Bomb);
			Assert.True(consumables.Gold < 1000);
			Assert.Equal(0, consumables.GetPowerUpAmount(SpecialType.Bomb));
			Assert.Equal(tiles - 2 * BombSpecialTileModel.BombMatchesAmount, controller.Model.Tiles.Count());
		}
	}
}
