/*
 * Checks the board rules of GameModel without a scene, on levels built in code. Level creates a
 * LevelData and sets its private goal, tiles and star thresholds by reflection; Face and Tile
 * build tiles, and At finds a model tile by position. Tests call SelectTile, UseSpecial and
 * Update, then check the returned result types and the model's counters and state. PlayOut lets a
 * sampler choose moves until the game leaves Ongoing or 100 moves pass, asserting that every pair
 * it chooses is legal. Fixed seeds make each deal repeatable.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belrino.Mahjong;
using Belrino.Mahjong.Sampling;
using UnityEngine;
using Xunit;

namespace Belrino.Tests.Game
{
	/// <summary>
	/// The board rules of GameModel on small boards built here.
	/// </summary>
	public class GameModelTests
	{
		#region Helpers

		/// <summary>
		/// The star thresholds are 100, 200 and 300: a score of 150 earns one star, and the gold
		/// test's score earns three.
		/// </summary>
		internal static LevelData Level(GoalDefinition goal, params TileData[] tiles)
		{
			var level = ScriptableObject.CreateInstance<LevelData>();
			Set(level, "goalDefinition", goal);
			Set(level, "tiles", tiles.ToList());
			Set(level, "firstStarScore", 100f);
			Set(level, "secondStarScore", 200f);
			Set(level, "thirdStarScore", 300f);
			return level;
		}

		static void Set(object target, string field, object value)
		{
			// Only non-public instance fields are looked up, so a misspelt name makes GetField
			// return null and SetValue throw a NullReferenceException.
			target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
		}

		/// <summary>
		/// FaceType.Random is the default; the seeded deal is expected to replace every Random face
		/// with a real one.
		/// </summary>
		internal static TileData Face(int x, int y, FaceType face = FaceType.Random, int z = 0)
		{
			return new TileData(new TileBounds(x, y, z), face);
		}

		static TileData Tile(int x, int y, TileType type, int z = 0)
		{
			return new TileData(new TileBounds(x, y, z), type);
		}

		/// <summary>
		/// Single throws when no tile, or more than one, sits at the position, so a wrong
		/// coordinate fails the test at once.
		/// </summary>
		static TileModel At(GameModel model, int x, int y, int z = 0)
		{
			return model.Tiles.Single(t => t.Bounds.Position == new TilePosition(x, y, z));
		}

		/// <summary>
		/// A 4 x 3 block with three tiles on a second layer.
		/// </summary>
		static TileData[] Pyramid()
		{
			// x and y step by 2, giving 4 columns by 3 rows, which is 12 bottom tiles. The z 1
			// tiles sit on odd coordinates over them, 16 tiles in all, an even count that can pair
			// off.
			var tiles = new List<TileData>();
			for (int y = 0; y < 6; y += 2)
			{
				for (int x = 0; x < 8; x += 2)
				{
					tiles.Add(Face(x, y));
				}
			}
			tiles.Add(Face(1, 1, z: 1));
			tiles.Add(Face(5, 1, z: 1));
			tiles.Add(Face(3, 3, z: 1));
			tiles.Add(Face(3, 1, z: 1));
			return tiles.ToArray();
		}

		static GameModel PlayOut(GameModel model, SamplerLogic logic)
		{
			// The 100-move cap stops a sampler that never ends the game from looping forever.
			for (int move = 0; move < 100 && model.State == GameState.Ongoing; move++)
			{
				var select = logic.Select(model);
				// A sampler may choose a special tile instead of a pair; that takes one
				// SelectTile, and the loop moves on to the next move.
				if (select.specialToTake != null)
				{
					model.SelectTile(select.specialToTake);
					continue;
				}
				// The first tile must be playable and match the second, and selecting the second
				// must come back as a MatchTileResult.
				Assert.True(model.PlayableTiles.Contains(select.pairToTake.Item1) && select.pairToTake.Item1.Matches(select.pairToTake.Item2), "the sampler picked a legal pair");
				model.SelectTile(select.pairToTake.Item1);
				Assert.IsType<MatchTileResult>(model.SelectTile(select.pairToTake.Item2));
			}
			return model;
		}

		#endregion

		[Fact]
		public void SeedDealsTheSameClearableBoard()
		{
			var level = Level(new GoalDefinition(), Pyramid());
			var first = new GameModel(level, 7, BoostTypes.None);
			var again = new GameModel(level, 7, BoostTypes.None);

			// Two models built from the same level and seed 7 must deal the same faces in the same
			// order.
			Assert.Equal(first.Tiles.Cast<FaceTileModel>().Select(t => t.FaceType), again.Tiles.Cast<FaceTileModel>().Select(t => t.FaceType));
			Assert.DoesNotContain(first.Tiles.Cast<FaceTileModel>(), t => t.FaceType == FaceType.Random);
			// Both samplers must clear their boards: the first with seed 7, the second with seed
			// 3.
			Assert.Equal(GameState.Won, PlayOut(first, new NotSoDumpSamplerLogic()).State);
			Assert.Empty(first.Tiles);
			Assert.Equal(GameState.Won, PlayOut(new GameModel(level, 3, BoostTypes.None), new DumpSamplerLogic()).State);
		}

		[Fact]
		public void SelectDeselectMatchAndBlockedTile()
		{
			// The Dots2 at 2,0 sits between the two Dots1 tiles. It starts blocked and is expected
			// to be free once that pair is matched. The goal is four face tiles.
			var level = Level(new GoalDefinition { FaceTilesToClear = 4 },
				Face(0, 0, FaceType.Dots1), Face(2, 0, FaceType.Dots2), Face(4, 0, FaceType.Dots1), Face(2, 4, FaceType.Dots2), Face(6, 4, FaceType.Dots3), Face(10, 4, FaceType.Dots3));
			var model = new GameModel(level, 1, BoostTypes.None);
			model.Begin();

			// Selecting a blocked tile gives TileBlockedResult, and selecting the same free tile
			// twice deselects it.
			Assert.IsType<TileBlockedResult>(model.SelectTile(At(model, 2, 0)));
			Assert.IsType<SelectTileResult>(model.SelectTile(At(model, 0, 0)));
			Assert.IsType<DeselectTileResult>(model.SelectTile(At(model, 0, 0)));
			model.SelectTile(At(model, 0, 0));
			// Selecting a free tile that does not match moves the selection, and the result names
			// the old tile to deselect.
			var other = (SelectTileResult)model.SelectTile(At(model, 2, 4));
			Assert.Same(At(model, 0, 0), other.TileToDeselect.Tile);

			model.SelectTile(At(model, 0, 0));
			var match = (MatchTileResult)model.SelectTile(At(model, 4, 0));
			// A first match scores plain MatchScore, counts one match and leaves 2 of the 4 goal
			// tiles.
			Assert.Equal(GameModel.MatchScore, match.MatchResult.Score);
			Assert.Equal(1, model.MatchesDone);
			Assert.Equal(2, model.MatchGoalTilesLeft);
			Assert.Contains(match.MatchResult.UpdateBoardResult.TileBlockedUpdateResults, r => r.Tile == At(model, 2, 0));
			Assert.False(At(model, 2, 0).IsBlocked);
			Assert.Equal(GameState.Ongoing, match.MatchResult.UpdateBoardResult.GameState);
		}

		[Fact]
		public void ComboMultipliesScoreUntilItRunsOut()
		{
			var level = Level(new GoalDefinition { FaceTilesToClear = 6 },
				Face(0, 0, FaceType.Dots1), Face(4, 0, FaceType.Dots1), Face(8, 0, FaceType.Dots2), Face(12, 0, FaceType.Dots2), Face(16, 0, FaceType.Dots3), Face(20, 0, FaceType.Dots3));
			var model = new GameModel(level, 1, BoostTypes.None);
			model.SelectTile(At(model, 0, 0));
			model.SelectTile(At(model, 4, 0));
			// One second passes between the first two matches, within ComboDuration, so the second
			// match doubles: multiplier 2 and 2 x MatchScore.
			model.Update(1f);
			model.SelectTile(At(model, 8, 0));
			var second = (MatchTileResult)model.SelectTile(At(model, 12, 0));
			Assert.Equal(2, second.MatchResult.ComboCount.Multiplier);
			Assert.Equal(2 * GameModel.MatchScore, second.MatchResult.Score);

			// Once ComboDuration is past, the multiplier drops to 0 and the third match scores
			// MatchScore again. That makes 1 + 2 + 1 = 4 MatchScore in all, and clearing all six
			// faces wins.
			model.Update(GameModel.ComboDuration + 0.1f);
			Assert.Equal(0, model.ComboCounter.Multiplier);
			model.SelectTile(At(model, 16, 0));
			var third = (MatchTileResult)model.SelectTile(At(model, 20, 0));
			Assert.Equal(GameModel.MatchScore, third.MatchResult.Score);
			Assert.Equal(4 * GameModel.MatchScore, model.GameScore);
			Assert.Equal(GameState.Won, model.State);
		}

		[Fact]
		public void SpecialTiles()
		{
			// Three specials sit on the top row. Row 4 holds two Dots1/Dots2 pairs with a Dots3 on
			// layer 1 over them, and row 8 holds a Dots3 and a Dots4 pair. The goal is 8 faces
			// within 30 seconds.
			var level = Level(new GoalDefinition { FaceTilesToClear = 8, TimedSecondsToClear = 30 },
				new TileData(new TileBounds(0, 0, 0), SpecialType.Bomb), new TileData(new TileBounds(4, 0, 0), SpecialType.Hint), new TileData(new TileBounds(8, 0, 0), SpecialType.Time),
				Face(0, 4, FaceType.Dots1), Face(2, 4, FaceType.Dots2), Face(4, 4, FaceType.Dots1), Face(6, 4, FaceType.Dots2),
				Face(1, 4, FaceType.Dots3, 1), Face(0, 8, FaceType.Dots3), Face(4, 8, FaceType.Dots4), Face(8, 8, FaceType.Dots4));
			var model = new GameModel(level, 1, BoostTypes.None);

			// The Time special adds TimeSpecialSeconds to the 30 seconds; the game is not won, so
			// TilesLeftOnWin stays null.
			var time = (SpecialTileResult)model.SelectTile(At(model, 8, 0));
			Assert.Equal(30 + model.TimeSpecialSeconds, model.TimedSecondsLeft);
			Assert.Null(time.UpdateBoardResult.TilesLeftOnWin);

			// The Hint special reports MatchesToHighlight highlights left, and GetPlayablePair
			// must return a free matching pair.
			var hint = (SpecialTileResult)model.SelectTile(At(model, 4, 0));
			Assert.Equal(HintSpecialTileModel.MatchesToHighlight, ((HintSpecialResult)hint.SpecialResult).RemainingHighlights);
			var pair = model.GetPlayablePair();
			Assert.True(pair.Item1.Matches(pair.Item2) && !pair.Item1.IsBlocked && !pair.Item2.IsBlocked);

			// The bomb takes two pairs, blocked or not: the Dots3 pair holds the highest tile, so it goes first.
			var bomb = (BombSpecialResult)((SpecialTileResult)model.SelectTile(At(model, 0, 0))).SpecialResult;
			// The 8 faces lose 2 matches of 2 tiles, leaving 4. The three used specials are gone
			// from Tiles as well, so 4 tiles and 4 goal tiles remain.
			Assert.Equal(BombSpecialTileModel.BombMatchesAmount, bomb.MatchResults.Count);
			Assert.DoesNotContain(model.Tiles, t => t is FaceTileModel && ((FaceTileModel)t).FaceType == FaceType.Dots3);
			Assert.Equal(4, model.Tiles.Count());
			Assert.Equal(4, model.MatchGoalTilesLeft);
		}

		[Fact]
		public void TeddyGoldAndStoneAndBlock()
		{
			// A teddy at 2,0 lies between two Dots1 with a Dots2 over it. Golden tiles at 0,4 and
			// 6,4 stand beside blocks at 4,4 and 8,4. A stone Dots2 at 0,8 sits next to a Dots4
			// pair.
			var level = Level(new GoalDefinition { TeddyTilesToClear = 1, GoldenTilesToClear = 2 },
				Face(0, 0, FaceType.Dots1), Tile(2, 0, TileType.Teddy), Face(4, 0, FaceType.Dots1), Face(2, 0, FaceType.Dots2, 1),
				Tile(0, 4, TileType.Golden), Tile(4, 4, TileType.Block), Tile(6, 4, TileType.Golden), Tile(8, 4, TileType.Block),
				new TileData(new TileBounds(0, 8, 0), FaceType.Dots2, StoneType.Normal), Face(2, 8, FaceType.Dots4), Face(6, 8, FaceType.Dots4));
			var model = new GameModel(level, 1, BoostTypes.None);
			model.Begin();

			// A block tile and the stone tile both refuse selection, and the golden tile at 6,4,
			// between the two blocks, is blocked.
			Assert.IsType<TileBlockedResult>(model.SelectTile(At(model, 8, 4)));
			Assert.IsType<TileBlockedResult>(model.SelectTile(At(model, 0, 8)));
			Assert.True(At(model, 6, 4).IsBlocked);

			// Matching the Dots4 pair frees the stone at 0,8, which then matches the Dots2 lying
			// on the teddy.
			model.SelectTile(At(model, 2, 8));
			model.SelectTile(At(model, 6, 8));
			Assert.False(At(model, 0, 8).IsBlocked);
			model.SelectTile(At(model, 0, 8));
			var uncovered = ((MatchTileResult)model.SelectTile(At(model, 2, 0, 1))).MatchResult.UpdateBoardResult;
			// Uncovering the teddy does not free it; matching the Dots1 pair on its two sides
			// does, and that meets the teddy goal.
			Assert.Empty(uncovered.FreeTeddyResults);

			model.SelectTile(At(model, 0, 0));
			var freed = ((MatchTileResult)model.SelectTile(At(model, 4, 0))).MatchResult.UpdateBoardResult;
			Assert.Single(freed.FreeTeddyResults);
			Assert.Equal(0, model.TeddyGoalTilesLeft);
			// With the teddy goal met, the golden goal of 2 stays unreached because the golden
			// tile at 6,4 is still blocked. The game is lost, with no moves and no shuffle.
			Assert.Equal(GameState.Lost, freed.GameState);

			Assert.Equal(GameState.Lost, model.State);
			Assert.False(model.HasMoves);
			Assert.False(model.CanShuffle);
		}

		[Fact]
		public void GoldGoalWinsWithStarsAndBonus()
		{
			var level = Level(new GoalDefinition { GoldenTilesToClear = 2 },
				Tile(0, 0, TileType.Golden), Tile(4, 0, TileType.Golden), Face(8, 0, FaceType.Dots1), Face(12, 0, FaceType.Dots1));
			var model = new GameModel(level, 1, BoostTypes.None);
			model.SelectTile(At(model, 0, 0));
			var update = ((MatchTileResult)model.SelectTile(At(model, 4, 0))).MatchResult.UpdateBoardResult;

			// Clearing both golden tiles meets the only goal and wins while the Dots1 pair is
			// still on the board. The score is GoldMatchScore + 2 x TileLeftOnWinScore, and any
			// selection after the win returns null.
			Assert.Equal(GameState.Won, update.GameState);
			Assert.Equal(2, update.TilesLeftOnWin.Count);
			Assert.Equal(GameModel.GoldMatchScore + 2 * GameModel.TileLeftOnWinScore, model.GameScore);
			Assert.Equal(3, level.GetStarsForScore(model.GameScore));
			Assert.Equal(1, level.GetStarsForScore(150));
			Assert.Null(model.SelectTile(At(model, 8, 0)));
		}

		[Fact]
		public void TrunkOpensPacksLuggageAndCloses()
		{
			// The trunk takes LuggageType.All, and GetTrunkGoal reports 2 for it, one for each
			// luggage tile on the board.
			var level = Level(new GoalDefinition { TrunksToPack = 1 },
				new TileData(new TileBounds(0, 0, 0), TileType.Trunk) { LuggageType = LuggageType.All },
				Face(2, 1, FaceType.Dots1, 1), Face(10, 0, FaceType.Dots1),
				new TileData(new TileBounds(12, 0, 0), TileType.Luggage) { LuggageType = LuggageType.Blue },
				new TileData(new TileBounds(14, 0, 0), TileType.Luggage) { LuggageType = LuggageType.Pink },
				Face(16, 0, FaceType.Dots2), Face(20, 0, FaceType.Dots2));
			var model = new GameModel(level, 1, BoostTypes.None);
			var trunk = model.Tiles.OfType<TrunkTileModel>().Single();
			Assert.Equal(2, model.GetTrunkGoal(trunk));
			model.Begin();
			Assert.False(trunk.IsOpen);

			// Uncovering the trunk opens it; the freed luggage is packed, which frees the next one.
			model.SelectTile(At(model, 2, 1, 1));
			// Opening, packing both pieces of luggage and finishing the trunk are all reported in
			// the single UpdateBoardResult of this one match.
			var update = ((MatchTileResult)model.SelectTile(At(model, 10, 0))).MatchResult.UpdateBoardResult;
			Assert.Same(trunk, update.OpenedTrunkResults.Single().Tile);
			Assert.Equal(2, update.PackedLuggageResults.Count);
			Assert.Same(trunk, update.FinishedTrunkResults.Single().Tile);
			Assert.Equal(0, model.TrunksLeft);
			Assert.Equal(GameState.Won, update.GameState);
		}

		[Fact]
		public void NoMovesLosesAndShuffleGivesMovesAgain()
		{
			// Dots1 under Dots2 and Dots2 under Dots1: no free pair, but a shuffle can place one.
			var level = Level(new GoalDefinition(),
				Face(0, 0, FaceType.Dots1), Face(0, 0, FaceType.Dots2, 1), Face(4, 0, FaceType.Dots2), Face(4, 0, FaceType.Dots1, 1));
			var model = new GameModel(level, 1, BoostTypes.None);
			// Begin reports Lost at once because no free pair exists, yet CanShuffle is true.
			Assert.Equal(GameState.Lost, model.Begin().GameState);
			Assert.True(model.CanShuffle);

			// The shuffle reports the positions it changed and puts the game back to Ongoing,
			// after which the sampler wins.
			var shuffle = (ShuffleSpecialResult)model.UseSpecial(SpecialType.Shuffle);
			Assert.NotEmpty(shuffle.ShuffledPositions);
			Assert.Equal(GameState.Ongoing, shuffle.UpdateBoardResult.GameState);
			Assert.Equal(GameState.Won, PlayOut(model, new NotSoDumpSamplerLogic()).State);
		}

		[Fact]
		public void TimedLevelRunsOutAndMoreTimeGoesOn()
		{
			var level = Level(new GoalDefinition { FaceTilesToClear = 2, TimedSecondsToClear = 10 },
				Face(0, 0, FaceType.Dots1), Face(4, 0, FaceType.Dots1));
			var model = new GameModel(level, 1, BoostTypes.None);
			// While IsFrozen, 20 seconds pass without using the 10-second clock. Unfrozen, 6
			// seconds leave 4, and 6 more run it out and lose.
			model.IsFrozen = true;
			Assert.Equal(GameState.Ongoing, model.Update(20));
			model.IsFrozen = false;
			Assert.Equal(GameState.Ongoing, model.Update(6));
			Assert.Equal(GameState.Lost, model.Update(6));
			Assert.True(model.TimeIsUp);
			// Once time is up, SelectTile returns null.
			Assert.Null(model.SelectTile(At(model, 0, 0)));

			// A Time power-up after the loss brings the game back to Ongoing with exactly
			// TimePowerUpSeconds on the clock.
			model.UseSpecial(SpecialType.Time);
			Assert.Equal(GameState.Ongoing, model.State);
			Assert.Equal(model.TimePowerUpSeconds, model.TimedSecondsLeft);
		}

		[Fact]
		public void BombBoostTurnsAPairIntoBombs()
		{
			// With the TwoAdditionalBombs boost the model is expected to hold two bomb tiles and
			// still be clearable by the sampler.
			var model = new GameModel(Level(new GoalDefinition(), Pyramid()), 5, BoostTypes.TwoAdditionalBombs, 2);
			Assert.Equal(2, model.Tiles.OfType<BombSpecialTileModel>().Count());
			Assert.Equal(GameState.Won, PlayOut(model, new DumpSamplerLogic()).State);
		}
	}
}
