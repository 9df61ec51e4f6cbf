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
	public class GameControllerTests
	{
		static GameController StartScene()
		{
			var dir = new DirectoryInfo(System.AppContext.BaseDirectory);
			while (!Directory.Exists(Path.Combine(dir.FullName, "004_Belrino")))
			{
				dir = dir.Parent;
			}
			var save = Path.Combine(Path.GetTempPath(), "belrino-game-" + System.Guid.NewGuid());
			Startup.Setup(Path.Combine(dir.FullName, "004_Belrino", "Data"), save);
			// An earlier run of this version left the configuration in the cache.
			PlayerPrefs.SetString("gameVersion", Application.version);
			// TEMP H7: prefabs the player will register
			Engine.RegisterPrefab("AudioController", () => Engine.BuildRoot(typeof(AudioController), "AudioController"));
			Engine.RegisterPrefab("PopupManager", () => Engine.BuildRoot(typeof(PopupManager), "PopupManager"));
			Engine.RegisterPrefab("Popups/Win", () => Engine.BuildRoot(typeof(PopupWinCeremony), "Win"));
			Engine.RegisterPrefab("Popups/Continue", () => Engine.BuildRoot(typeof(PopupContinue), "Continue"));
			Engine.RegisterPrefab("Popups/Fail", () => Engine.BuildRoot(typeof(PopupFail), "Fail"));
			Assert.NotNull(DataFramework.Instance);
			Startup.Run(1f);
			var root = Engine.BuildRoot(typeof(MahjongSceneManager), "MahjongScene");
			// TEMP H7 (stub request): three children for each empty array of engine components, as the scene holds them.
			foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true))
			{
				foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public))
				{
					var element = f.FieldType.GetElementType();
					if (f.FieldType.IsArray && typeof(Component).IsAssignableFrom(element) && element.Assembly == typeof(Component).Assembly && ((System.Array)f.GetValue(c)).Length == 0)
					{
						var array = System.Array.CreateInstance(element, 3);
						for (int i = 0; i < 3; i++)
						{
							var go = new GameObject(f.Name + i);
							go.transform.SetParent(c.transform, false);
							array.SetValue(go.AddComponent(element), i);
						}
						f.SetValue(c, array);
					}
				}
			}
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
			typeof(WorldData).GetField("acquirableCollectables", BindingFlags.NonPublic | BindingFlags.Instance)
				.SetValue(world, levels.Select(l => new AquireableCollectibleData { acquirableCollectables = new List<int>() }).ToArray());
			typeof(AssetBundleManager).GetProperty("CurrentWorldData").SetValue(DataFramework.Instance.AssetBundleManager, world);
		}

		[Fact]
		public void LevelIsPlayedByTapsToTheWinPopup()
		{
			var controller = StartScene();
			var level = Resources.Load<LevelData>("Levels/Paris_01");
			HandInWorld(level, Resources.Load<LevelData>("Levels/Paris_02"), Resources.Load<LevelData>("Levels/Paris_03"));
			controller.StartLevel(level, new LevelContext { testSeed = new Seed { seed = 3 } });
			Startup.Run(0.5f);
			Assert.Equal(6, controller.Model.Tiles.Count());

			Assert.True(Engine.Tap("Tile_8_1_0"));
			Assert.True(Engine.Tap("Tile_4_1_0"));
			Assert.True(Engine.Tap("Tile_12_1_0"));
			Assert.Equal(1, controller.Model.MatchesDone);
			foreach (var tile in new[] { "Tile_6_1_0", "Tile_10_1_0", "Tile_8_1_0", "Tile_8_5_0" })
			{
				Assert.True(Engine.Tap(tile), tile);
			}
			Assert.Equal(GameState.Won, controller.Model.State);
			Startup.Run(3f);
			Assert.Contains("Win", Startup.Screen());
			var progress = DataFramework.Instance.UserData.Progress;
			Assert.Equal(new WorldLevelIndex(0, 1), progress.Max);
			Assert.Equal(level.GetStarsForScore(controller.Model.GameScore), progress.Worlds[0].Levels[0].StarCount);
			Assert.True(progress.Worlds[0].Levels[0].StarCount > 0);

			var gift = level.CreateLevelGift(DataFramework.Instance.AssetBundleManager.CurrentWorldData, progress.Worlds[0].Collection, 0, new UserProgress.ProgressStruct(), 1, 1);
			Assert.Equal(GiftType.LevelWon2, gift.giftType);
			Assert.True(gift.goods.GetAllGoods().Sum(g => g.count) > 0);
		}

		[Fact]
		public void TimedLevelRunsOutIntoContinueThenFail()
		{
			var controller = StartScene();
			var level = Resources.Load<LevelData>("Levels/Paris_03");
			controller.StartLevel(level, new LevelContext { butterflySeed = new Seed { seed = 3 }, butterflyCount = 1 });
			Startup.Run(level.GoalDefinition.TimedSecondsToClear + 1);
			Assert.True(controller.Model.TimeIsUp);
			Assert.Contains("Continue", Startup.Screen());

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
			var boosts = BoostTypes.TwoAdditionalBombs | BoostTypes.HighlightPlayableTiles | BoostTypes.ScoreMultiplier;
			controller.StartLevel(level, new LevelContext { butterflySeed = new Seed { seed = 5 }, butterflyCount = 1, boosts = boosts });
			var model = controller.Model;
			Assert.Equal(2, model.Tiles.OfType<BombSpecialTileModel>().Count());
			Assert.True(model.ComboDurationMultiplier > 1f);

			int tiles = model.Tiles.Count();
			controller.OnSpecialButtonClicked((int)SpecialType.Bomb);
			Assert.Equal(tiles - 2 * BombSpecialTileModel.BombMatchesAmount, model.Tiles.Count());
			Assert.True(model.GameScore > 0);

			controller.OnSpecialButtonClicked((int)SpecialType.Shuffle);
			Startup.Run(2f);
			Assert.All(model.Tiles, t => Assert.Equal(t.Bounds.Position, Object.FindObjectsOfType<TileView>().Single(v => v.Model == t).Bounds.Position));
		}

		[Fact]
		public void PowerUpBarUsesAnOwnedOneAndBuysOneWithGold()
		{
			var controller = StartScene();
			controller.StartLevel(Resources.Load<LevelData>("Levels/Paris_02"), new LevelContext { butterflySeed = new Seed { seed = 5 }, butterflyCount = 1 });
			var bar = Object.FindObjectOfType<PowerUpManager>();
			var consumables = DataFramework.Instance.UserData.Consumables;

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
