using System.Collections.Generic;
using System.IO;
using System.Linq;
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
		static GameController StartScene(List<string> log)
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
			Application.logMessageReceived += (message, stack, type) =>
			{
				if (type != LogType.Log) log.Add(type + ": " + message);
			};
			Assert.NotNull(DataFramework.Instance);
			Startup.Run(1f);
			var root = Engine.BuildRoot(typeof(MahjongSceneManager), "MahjongScene");
			// TEMP H7: fill RequireComponent-added components until the stand-in does
			var fill = typeof(Engine).GetMethod("Fill", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
			foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true)) fill.Invoke(null, new object[] { c, root, 3 });
			foreach (var c in root.GetComponentsInChildren<MonoBehaviour>(true))
				foreach (var f in c.GetType().GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public))
					if (f.FieldType.IsArray && typeof(Component).IsAssignableFrom(f.FieldType.GetElementType()) && !f.FieldType.GetElementType().IsAbstract && ((System.Array)f.GetValue(c) ?? new object[0]).Length == 0)
					{
						var arr = System.Array.CreateInstance(f.FieldType.GetElementType(), 3);
						for (int i = 0; i < 3; i++) { var go = new GameObject(f.Name + i); go.transform.SetParent(c.transform, false); var comp = go.AddComponent(f.FieldType.GetElementType()); fill.Invoke(null, new object[] { comp, root, 3 }); arr.SetValue(comp, i); }
						f.SetValue(c, arr);
					}
			Startup.Run(0.5f);
			return MahjongSceneManager.Instance.GameController;
		}

		[Fact]
		public void LevelIsPlayedByTapsToTheWinPopup()
		{
			var log = new List<string>();
			var controller = StartScene(log);
			var level = Resources.Load<LevelData>("Levels/Paris_01");
			controller.StartLevel(level, new LevelContext { butterflySeed = new Seed { seed = 3 }, butterflyCount = 1 });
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
			Assert.Equal("", string.Join("\n", log));
			Assert.Contains("Win", Startup.Screen());
		}
	}
}
