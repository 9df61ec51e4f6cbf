using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belrino.Mahjong;
using Belrino.Mahjong.Sampling;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Game
{
	/// <summary>
	/// The boards and the tile set shipped in 004_Belrino/Data, read by the engine stand-in's
	/// Resources loader as the game reads them.
	/// </summary>
	[Collection("Engine")]
	public class LevelDataAssetTests
	{
		static string DataFolder()
		{
			return Belrino.Tests.Data.DataFrameworkSetup.RepoFile("004_Belrino/Data");
		}

		[Fact]
		public void ShippedLevelsLoadAndCanBeWon()
		{
			var problems = new List<string>();
			Application.LogCallback onLog = (message, stack, type) =>
			{
				// Warnings and errors are collected rather than asserted here, so the run carries
				// on through all levels and reports them together at the end.
				if (type != LogType.Log) problems.Add(message);
			};
			Application.logMessageReceived += onLog;
			try
			{
				Engine.Reset(DataFolder(), Belrino.Tests.Data.DataFrameworkSetup.NewFolder("leveldata"));
				Resources.Load<TileSetData>("TileSets/TileSetData").CheckAsserts();
				var levels = Resources.LoadAll<LevelData>("Levels");
				// The loaded levels must come back in order as numbers 1 to 6, so adding, removing
				// or renumbering a shipped level changes this list.
				Assert.Equal(new[] { 1, 2, 3, 4, 5, 6 }, levels.Select(l => l.AbsoluteLevelNumber));

				foreach (var level in levels)
				{
					level.CheckAsserts();
					var seed = level.SeedIntervals.GetRandomSeedForWinChance(0.7f);
					// GetRandomSeedForWinChance returns seed 0 when no interval holds enough seeds
					// (see LevelRulesTests), so this catches a level with no usable seeds.
					Assert.NotEqual(0, seed.seed);
					var model = new GameModel(level, seed.seed, BoostTypes.None);
					model.Begin();
					var logic = new NotSoDumpSamplerLogic();
					// The 50-move cap ends a board the sampler cannot finish instead of looping
					// forever; the loop also stops as soon as the state leaves Ongoing.
					for (int move = 0; move < 50 && model.State == GameState.Ongoing; move++)
					{
						var select = logic.Select(model);
						// A special tile is taken with one selection and the move ends there;
						// otherwise the sampler's pair is taken with two selections.
						if (select.specialToTake != null)
						{
							model.SelectTile(select.specialToTake);
							continue;
						}
						model.SelectTile(select.pairToTake.Item1);
						model.SelectTile(select.pairToTake.Item2);
					}
					Assert.Equal(GameState.Won, model.State);
				}
			}
			finally
			{
				Application.logMessageReceived -= onLog;
				Belrino.Tests.Data.DataFrameworkSetup.Stop();
			}
			// This runs outside the try, so the hook is already removed and the framework stopped
			// before any collected problem fails the test.
			Assert.Empty(problems);
		}
	}
}
