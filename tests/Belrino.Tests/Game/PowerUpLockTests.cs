/*
 * Checks that the bomb power-up stays locked before the level that FTUEData gives for the power-up
 * tutorial, and that it works once progress reaches that level. StartScene copies all shipped data
 * into a fresh folder and overwrites Resources/FTUEData.json with a single tutorial entry at world
 * 0, level index 2. It then starts the game scene over that copy. The test starts the scene twice,
 * once for each case, and Dispose stops the data framework afterwards.
 */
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
	/// The power-up bar locked until the power-up tutorial's level, which FTUEData names.
	/// </summary>
	[Collection("Engine")]
	public class PowerUpLockTests : System.IDisposable
	{
		public void Dispose()
		{
			Belrino.Tests.Data.DataFrameworkSetup.Stop();
		}

		/// <summary>
		/// The game scene over a copy of the shipped data with an FTUEData asset listing the
		/// power-up tutorial on the third level.
		/// </summary>
		static GameController StartScene()
		{
			var data = Belrino.Tests.Data.DataFrameworkSetup.NewFolder("lock");
			var source = Belrino.Tests.Data.DataFrameworkSetup.RepoFile("004_Belrino/Data");
			foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
			{
				// Substring drops the source folder and its separator, so each file keeps its
				// relative path under the new folder.
				var copy = Path.Combine(data, file.Substring(source.Length + 1));
				Directory.CreateDirectory(Path.GetDirectoryName(copy));
				File.Copy(file, copy);
			}
			// levelIndex 2 counts from zero and means the third level, which the test reads back
			// as an introduction level of 3.
			File.WriteAllText(Path.Combine(data, "Resources", "FTUEData.json"),
				"{\"$type\":\"Belrino.Mahjong.FTUEData\",\"ftues\":[{\"ftue\":\"Belrino.Mahjong.PowerUpsFTUE\",\"wLIndex\":{\"worldIndex\":0,\"levelIndex\":2}}]}");
			return GameControllerTests.StartScene(data);
		}

		[Fact]
		public void BombIsLockedInLevelOneAndUsableOnceProgressReachesItsLevel()
		{
			var controller = StartScene();
			var consumables = DataFramework.Instance.UserData.Consumables;
			consumables.AddPowerUpAmount(SpecialType.Bomb, 1, true);
			controller.StartLevel(Resources.Load<LevelData>("Levels/Paris_01"), new LevelContext { testSeed = new Seed { seed = 3 } });
			var bar = Object.FindObjectOfType<PowerUpManager>();

			Assert.True(bar.Bomb.State.HasFlag(PowerUpState.Locked));
			Assert.Equal(3, bar.Bomb.GetIntroductionLevel());
			// While the bomb is locked, pressing it spends nothing: the bomb count stays at 1, all
			// six tiles stay, and after a second a screen containing "Message" is shown.
			bar.OnPowerUpButtonPressed(bar.Bomb);
			Assert.Equal(1, consumables.GetPowerUpAmount(SpecialType.Bomb));
			Assert.Equal(6, controller.Model.Tiles.Count());
			Startup.Run(1f);
			Assert.Contains("Message", Startup.Screen());

			controller = StartScene();
			consumables = DataFramework.Instance.UserData.Consumables;
			consumables.AddPowerUpAmount(SpecialType.Bomb, 1, true);
			// With MaxLevel at 2, the bomb on Paris_02 is no longer locked, so pressing it uses
			// the single bomb.
			DataFramework.Instance.UserData.Progress.MaxLevel = 2;
			controller.StartLevel(Resources.Load<LevelData>("Levels/Paris_02"), new LevelContext { butterflySeed = new Seed { seed = 5 }, butterflyCount = 1 });
			bar = Object.FindObjectOfType<PowerUpManager>();
			int tiles = controller.Model.Tiles.Count();
			Assert.False(bar.Bomb.State.HasFlag(PowerUpState.Locked));
			bar.OnPowerUpButtonPressed(bar.Bomb);
			Assert.Equal(0, consumables.GetPowerUpAmount(SpecialType.Bomb));
			// A bomb removes BombMatchesAmount matches, and each match takes two tiles off the
			// board.
			Assert.Equal(tiles - 2 * BombSpecialTileModel.BombMatchesAmount, controller.Model.Tiles.Count());
		}
	}
}
