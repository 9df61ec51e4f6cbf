using System;
using System.Collections.Generic;
using System.Linq;
using Belrino.Extension;
using Belrino.Mahjong.Sampling;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// The rules of one board. Tiles come from the level and the seed deals their faces in pairs
	/// along a simulated clearing order, so the board can be cleared. Tapping selects, deselects or
	/// matches free tiles; teddies, luggage and trunks react to the board on their own. Score rises
	/// per match times the combo multiplier, and the game is won when its goals are reached or lost
	/// when the time runs out or no move is left.
	/// </summary>
	public class GameModel
	{
		#region Constants

		public const int MatchScore = 100;
		public const int GoldMatchScore = 200;
		public const int TeddyScore = 250;
		public const int TrunkOpenedScore = 100;
		public const int LuggageScore = 150;
		public const int TrunkFinishedScore = 500;
		public const int TileLeftOnWinScore = 50;
		/// <summary>
		/// Seconds a combo lasts after a match before its multiplier falls back to zero.
		/// </summary>
		public const float ComboDuration = 4f;

		/// <summary>
		/// Faces the deal picks from: every real face except the golden one.
		/// </summary>
		private static readonly FaceType[] AllFaces = Enumerable.Range((int)FaceType.Dots1, (int)FaceType.SeasonsWinter)
			.Select(i => (FaceType)i).ToArray();

		/// <summary>
		/// One face per lookup number: the flowers and the seasons count once each.
		/// </summary>
		private static readonly FaceType[] DealtFaces = AllFaces.GroupBy(FaceTileModel.GetLookUpNumber).Select(g => g.First()).ToArray();

		private const int DealAttempts = 20;

		#endregion

		#region Fields

		private readonly LevelData level;
		private readonly System.Random random;
		private readonly List<TileModel> tiles = new List<TileModel>();
		private readonly Dictionary<TrunkTileModel, int> trunkGoals = new Dictionary<TrunkTileModel, int>();
		private readonly Dictionary<TrunkTileModel, int> trunkCollected = new Dictionary<TrunkTileModel, int>();
		private readonly int butterfliesTotal;
		private Dictionary<TileModel, bool> blockedBefore = new Dictionary<TileModel, bool>();
		private MatchableTileModel selectedTile;
		private int comboMultiplier;
		private float comboTimeLeft;

		#endregion

		/// <summary>
		/// Builds the board of the level for this seed. bombBoostCount face tiles become bomb
		/// tiles (the bomb boost), butterflies is the butterfly count of a butterfly level.
		/// </summary>
		public GameModel(LevelData level, int seed, BoostTypes boosters, int bombBoostCount = 0, int butterflies = 0)
		{
			Assert.IsTrue(level != null, "level != null");

			this.level = level;
			this.random = new System.Random(seed);
			this.Seed = seed;
			this.Boosters = boosters;
			this.butterfliesTotal = butterflies;
			this.ComboDurationMultiplier = 1f;
			this.TimeSpecialSeconds = 20f;
			this.TimePowerUpSeconds = 60f;

			var datas = level.Tiles.Select(t => t.MakeCopy(t.Bounds)).ToList();
			DealFaces(datas, boosters.HasFlag(BoostTypes.TwoAdditionalBombs) ? bombBoostCount : 0);
			tiles.AddRange(datas.Select(TileModel.Create).Where(t => t != null));
			BuildNeighbours();
			FaceLookupTable = new FaceLookupTable(tiles.OfType<MatchableTileModel>());

			var goal = level.GoalDefinition;
			MatchGoalTilesLeft = goal.FaceTilesToClear;
			GoldGoalTilesLeft = goal.GoldenTilesToClear;
			TeddyGoalTilesLeft = goal.TeddyTilesToClear;
			TrunksLeft = goal.TrunksToPack;
			TimedSecondsLeft = goal.TimedSecondsToClear;
			IsTimed = goal.TimedSecondsToClear > 0;

			foreach (var trunk in tiles.OfType<TrunkTileModel>())
			{
				trunkGoals[trunk] = CountLuggageFor(trunk);
				trunkCollected[trunk] = 0;
			}
			State = GameState.Ongoing;
		}

		#region Properties

		public int Seed { get; private set; }
		public BoostTypes Boosters { get; private set; }
		public GameState State { get; private set; }
		public bool IsTimed { get; private set; }
		public bool IsFrozen { get; set; }

		public int MatchGoalTilesLeft { get; private set; }
		public int TeddyGoalTilesLeft { get; private set; }
		public int GoldGoalTilesLeft { get; private set; }
		public int TrunksLeft { get; private set; }
		public float TimedSecondsLeft { get; private set; }

		public int MatchesDone { get; private set; }
		public int GameScore { get; private set; }
		public int ButterfliesCollected { get; private set; }

		/// <summary>
		/// Combo time is multiplied by this (the score boost stretches combos).
		/// </summary>
		public float ComboDurationMultiplier { get; set; }
		public float TimeSpecialSeconds { get; set; }
		public float TimePowerUpSeconds { get; set; }

		public FaceLookupTable FaceLookupTable { get; private set; }

		/// <summary>
		/// Every tile still on the board.
		/// </summary>
		public IEnumerable<TileModel> Tiles
		{
			get { return tiles; }
		}

		/// <summary>
		/// The tiles a tap can take: free matchable and special tiles.
		/// </summary>
		public IEnumerable<TileModel> PlayableTiles
		{
			get { return tiles.Where(t => !t.IsBlocked && (t is MatchableTileModel || t is SpecialTileModel)).ToList(); }
		}

		/// <summary>
		/// Free matchable tiles that have a free partner.
		/// </summary>
		public IEnumerable<MatchableTileModel> PlayableMatchingTiles
		{
			get { return PlayableTiles.OfType<MatchableTileModel>().Where(t => FaceLookupTable.PlayableMatchingTiles(t).Any()).ToList(); }
		}

		public bool HasMoves
		{
			get { return PlayableTiles.OfType<SpecialTileModel>().Any() || PlayableMatchingTiles.Any(); }
		}

		public bool TimeIsUp
		{
			get { return IsTimed && TimedSecondsLeft <= 0; }
		}

		/// <summary>
		/// True when rearranging the matchable tiles can give a move again.
		/// </summary>
		public bool CanShuffle
		{
			get { return tiles.OfType<MatchableTileModel>().GroupBy(t => t.LookupNumber).Any(g => g.Count() > 1) && PlayableTiles.Count() > 1; }
		}

		public ComboCounterResult ComboCounter
		{
			get
			{
				var duration = ComboDuration * ComboDurationMultiplier;
				return new ComboCounterResult
				{
					Multiplier = comboMultiplier,
					Duration = duration,
					RemainingPercentage = comboMultiplier > 0 ? comboTimeLeft / duration : 0f
				};
			}
		}

		public int GetTrunkGoal(TrunkTileModel trunk)
		{
			return trunkGoals[trunk];
		}

		#endregion

		#region Moves

		/// <summary>
		/// Lands the first butterflies and frees what is free from the start.
		/// </summary>
		public UpdateBoardResult Begin()
		{
			return UpdateBoard();
		}

		/// <summary>
		/// A tap on a tile. Blocked tiles and tiles a tap cannot take are refused; a special tile is
		/// used at once; a matchable tile is selected, deselected, matched with the selected one or
		/// selected in its place.
		/// </summary>
		public TileResult SelectTile(TileModel tile)
		{
			Assert.IsTrue(tile != null, "tile != null");
			if (State != GameState.Ongoing || tile.IsCleared || !tiles.Contains(tile))
			{
				return null;
			}
			if (tile.IsBlocked || !(tile is MatchableTileModel || tile is SpecialTileModel))
			{
				return new TileBlockedResult { Tile = tile };
			}

			var special = tile as SpecialTileModel;
			if (special != null)
			{
				return UseSpecialTile(special);
			}

			var matchable = (MatchableTileModel)tile;
			var selected = selectedTile;
			if (selected == null)
			{
				selectedTile = matchable;
				return new SelectTileResult { Tile = matchable };
			}
			if (selected == matchable)
			{
				selectedTile = null;
				return new DeselectTileResult { Tile = matchable };
			}
			if (selected.Matches(matchable))
			{
				selectedTile = null;
				var matchResult = Match(selected, matchable);
				matchResult.UpdateBoardResult = UpdateBoard();
				return new MatchTileResult { Tile = matchable, MatchResult = matchResult };
			}

			selectedTile = matchable;
			return new SelectTileResult { Tile = matchable, TileToDeselect = new DeselectTileResult { Tile = selected } };
		}

		/// <summary>
		/// Drops the selection, e.g. before a power-up changes the board.
		/// </summary>
		public DeselectTileResult Deselect()
		{
			if (selectedTile == null)
			{
				return null;
			}
			var result = new DeselectTileResult { Tile = selectedTile };
			selectedTile = null;
			return result;
		}

		/// <summary>
		/// A power-up: the bomb clears pairs, the hint shows pairs, the shuffle rearranges the
		/// board and the time adds TimePowerUpSeconds.
		/// </summary>
		public SpecialResult UseSpecial(SpecialType type)
		{
			switch (type)
			{
				case SpecialType.Bomb:
					var bomb = Bomb();
					var update = UpdateBoard();
					if (bomb.MatchResults.Any())
					{
						bomb.MatchResults.Last().UpdateBoardResult = update;
					}
					return bomb;
				case SpecialType.Hint:
					return new HintSpecialResult { RemainingHighlights = HintSpecialTileModel.MatchesToHighlight };
				case SpecialType.Shuffle:
					return Shuffle();
				case SpecialType.Time:
					AddTime(TimePowerUpSeconds);
					return new SpecialResult();
			}
			throw new ArgumentOutOfRangeException("type", type.ToString());
		}

		/// <summary>
		/// Moves the matchable tiles to new places (tiles of one size swap among themselves) so that
		/// free pairs exist again.
		/// </summary>
		private ShuffleSpecialResult Shuffle()
		{
			Deselect();
			var movable = tiles.OfType<MatchableTileModel>().ToList();
			var pairs = PairUp(movable.GroupBy(t => t.LookupNumber).SelectMany(g => g).ToList());
			var shuffled = new List<Tuple<TilePosition, TilePosition>>();

			foreach (var group in movable.GroupBy(t => t.Bounds.Size))
			{
				var groupTiles = group.ToList();
				var order = PlanClearingOrder(groupTiles.Cast<TileModel>().ToList());
				var groupPairs = pairs.Where(p => groupTiles.Contains(p.Item1) && groupTiles.Contains(p.Item2)).ToList();
				var rest = groupTiles.Except(groupPairs.SelectMany(p => new[] { p.Item1, p.Item2 })).ToList();
				var queue = groupPairs.SelectMany(p => new[] { p.Item1, p.Item2 }).Concat(rest).ToList();
				var targets = order.Select(t => t.Bounds).ToList();
				for (int i = 0; i < queue.Count; i++)
				{
					var tile = queue[i];
					var from = tile.Bounds.Position;
					tile.Bounds = targets[i];
					if (from != targets[i].Position)
					{
						shuffled.Add(new Tuple<TilePosition, TilePosition>(from, targets[i].Position));
					}
				}
			}
			BuildNeighbours();
			return new ShuffleSpecialResult { ShuffledPositions = shuffled, UpdateBoardResult = UpdateBoard() };
		}

		/// <summary>
		/// Adds seconds to a timed level; a level lost on time goes on.
		/// </summary>
		private void AddTime(float seconds)
		{
			if (!IsTimed)
			{
				return;
			}
			TimedSecondsLeft += seconds;
			UpdateGameState();
		}

		/// <summary>
		/// Runs the clock and the combo. Returns the state after the frame.
		/// </summary>
		public GameState Update(float deltaTime)
		{
			if (State != GameState.Ongoing || IsFrozen)
			{
				return State;
			}
			if (comboMultiplier > 0)
			{
				comboTimeLeft -= deltaTime;
				if (comboTimeLeft <= 0)
				{
					comboTimeLeft = 0;
					comboMultiplier = 0;
				}
			}
			if (IsTimed)
			{
				TimedSecondsLeft = Math.Max(0, TimedSecondsLeft - deltaTime);
				UpdateGameState();
			}
			return State;
		}

		/// <summary>
		/// A free pair for the hint, or null.
		/// </summary>
		public TileDataTuple GetPlayablePair()
		{
			var candidates = PlayableMatchingTiles.ToList();
			if (candidates.Count == 0)
			{
				return null;
			}
			var tile = candidates.Random(random);
			return new TileDataTuple(tile, FaceLookupTable.PlayableMatchingTiles(tile).ToList().Random(random));
		}

		#endregion

		#region Rules

		private SpecialTileResult UseSpecialTile(SpecialTileModel tile)
		{
			Deselect();
			RemoveTile(tile);
			SpecialResult specialResult;
			switch (tile.SpecialType)
			{
				case SpecialType.Bomb:
					specialResult = Bomb();
					break;
				case SpecialType.Hint:
					specialResult = new HintSpecialResult { RemainingHighlights = HintSpecialTileModel.MatchesToHighlight };
					break;
				default:
					AddTime(TimeSpecialSeconds);
					specialResult = new SpecialResult();
					break;
			}
			var update = UpdateBoard();
			var bomb = specialResult as BombSpecialResult;
			if (bomb != null && bomb.MatchResults.Any())
			{
				bomb.MatchResults.Last().UpdateBoardResult = update;
			}
			return new SpecialTileResult { Tile = tile, SpecialResult = specialResult, UpdateBoardResult = update };
		}

		/// <summary>
		/// Clears BombMatchesAmount matching pairs anywhere on the board, covered or not; the highest
		/// tiles go first.
		/// </summary>
		private BombSpecialResult Bomb()
		{
			Deselect();
			var result = new BombSpecialResult { MatchResults = new List<MatchResult>() };
			for (int i = 0; i < BombSpecialTileModel.BombMatchesAmount; i++)
			{
				var pair = tiles.OfType<MatchableTileModel>()
					.GroupBy(t => t.LookupNumber)
					.Where(g => g.Count() > 1)
					.Select(g => g.OrderByDescending(t => t.Bounds.Position.Z).Take(2).ToList())
					.OrderByDescending(p => p.Sum(t => t.Bounds.Position.Z))
					.FirstOrDefault();
				if (pair == null)
				{
					break;
				}
				result.MatchResults.Add(Match(pair[0], pair[1]));
			}
			return result;
		}

		/// <summary>
		/// Clears a pair, counts the combo, the score, the goals and the butterflies on it.
		/// </summary>
		private MatchResult Match(MatchableTileModel a, MatchableTileModel b)
		{
			RemoveTile(a);
			RemoveTile(b);
			MatchesDone++;

			comboMultiplier = comboMultiplier > 0 ? comboMultiplier + 1 : 1;
			comboTimeLeft = ComboDuration * ComboDurationMultiplier;

			bool gold = a is GoldenTileModel;
			int score = (gold ? GoldMatchScore : MatchScore) * comboMultiplier;
			GameScore += score;
			if (gold)
			{
				GoldGoalTilesLeft = Math.Max(0, GoldGoalTilesLeft - 2);
			}
			else
			{
				MatchGoalTilesLeft = Math.Max(0, MatchGoalTilesLeft - 2);
			}

			int butterflies = new[] { a, b }.Count(t => t.ButterflyState == ButterflyTileState.Landed);
			ButterfliesCollected += butterflies;

			return new MatchResult
			{
				TileA = a,
				TileB = b,
				Score = score,
				Butterflies = butterflies,
				ComboCount = ComboCounter
			};
		}

		/// <summary>
		/// Lets the board react until it rests: free teddies are freed, free trunks open, free
		/// luggage is packed into an open trunk of its colour and full trunks close. Then the
		/// butterflies land and the game state is decided; a win pays a bonus for the tiles left.
		/// </summary>
		private UpdateBoardResult UpdateBoard()
		{
			var result = new UpdateBoardResult
			{
				FreeTeddyResults = new List<FreeTeddyResult>(),
				OpenedTrunkResults = new List<TrunkResult>(),
				FinishedTrunkResults = new List<TrunkResult>(),
				PackedLuggageResults = new List<PackedLuggageResult>(),
				NewButterflyTiles = new List<MatchableTileModel>()
			};

			bool changed = true;
			while (changed)
			{
				changed = false;
				foreach (var teddy in tiles.OfType<TeddyTileModel>().Where(t => !t.IsBlocked).ToList())
				{
					RemoveTile(teddy);
					TeddyGoalTilesLeft = Math.Max(0, TeddyGoalTilesLeft - 1);
					GameScore += TeddyScore;
					result.FreeTeddyResults.Add(new FreeTeddyResult { Tile = teddy, Score = TeddyScore });
					changed = true;
				}
				foreach (var trunk in tiles.OfType<TrunkTileModel>().Where(t => !t.IsOpen && !t.IsBlocked).ToList())
				{
					trunk.IsOpen = true;
					GameScore += TrunkOpenedScore;
					result.OpenedTrunkResults.Add(new TrunkResult { Tile = trunk, Score = TrunkOpenedScore });
					changed = true;
				}
				foreach (var luggage in tiles.OfType<LuggageTileModel>().Where(t => !t.IsBlocked).ToList())
				{
					var trunk = tiles.OfType<TrunkTileModel>().FirstOrDefault(t => t.IsOpen && Fits(luggage, t) && trunkCollected[t] < trunkGoals[t]);
					if (trunk == null)
					{
						continue;
					}
					RemoveTile(luggage);
					trunkCollected[trunk]++;
					GameScore += LuggageScore;
					var trunkResult = new TrunkResult { Tile = trunk };
					result.PackedLuggageResults.Add(new PackedLuggageResult { Tile = luggage, TrunkToMatch = trunkResult, Score = LuggageScore });
					if (trunkCollected[trunk] >= trunkGoals[trunk])
					{
						RemoveTile(trunk);
						TrunksLeft = Math.Max(0, TrunksLeft - 1);
						GameScore += TrunkFinishedScore;
						trunkResult.Score = TrunkFinishedScore;
						result.FinishedTrunkResults.Add(trunkResult);
					}
					changed = true;
				}
			}

			LandButterflies(result.NewButterflyTiles);
			result.TileBlockedUpdateResults = tiles.Where(t => !blockedBefore.ContainsKey(t) || blockedBefore[t] != t.IsBlocked)
				.Select(t => new TileBlockedUpdateResult { Tile = t }).ToList();
			blockedBefore = tiles.ToDictionary(t => t, t => t.IsBlocked);

			UpdateGameState();
			result.GameState = State;
			if (State == GameState.Won)
			{
				result.TilesLeftOnWin = tiles.Where(t => t is MatchableTileModel || t is SpecialTileModel).ToList();
				GameScore += result.TilesLeftOnWin.Count * TileLeftOnWinScore;
			}
			return result;
		}

		/// <summary>
		/// Won once every goal shown is reached: the gold, teddy and trunk goals, else the tile goal,
		/// else a board without matchable tiles. Lost when the time is up or no move is left.
		/// </summary>
		private void UpdateGameState()
		{
			if (State == GameState.Won)
			{
				return;
			}
			var goal = level.GoalDefinition;
			bool reached;
			if (goal.GoldenTilesToClear > 0 || goal.TeddyTilesToClear > 0 || goal.TrunksToPack > 0)
			{
				reached = GoldGoalTilesLeft <= 0 && TeddyGoalTilesLeft <= 0 && TrunksLeft <= 0;
			}
			else if (goal.FaceTilesToClear > 0)
			{
				reached = MatchGoalTilesLeft <= 0;
			}
			else
			{
				reached = !tiles.OfType<MatchableTileModel>().Any();
			}

			if (reached)
			{
				State = GameState.Won;
			}
			else
			{
				State = TimeIsUp || !HasMoves ? GameState.Lost : GameState.Ongoing;
			}
		}

		/// <summary>
		/// Keeps every butterfly not yet collected on a free matchable tile, as far as free tiles
		/// allow.
		/// </summary>
		private void LandButterflies(List<MatchableTileModel> landed)
		{
			var matchable = tiles.OfType<MatchableTileModel>().ToList();
			int missing = butterfliesTotal - ButterfliesCollected - matchable.Count(t => t.ButterflyState == ButterflyTileState.Landed);
			var free = matchable.Where(t => !t.IsBlocked && t.ButterflyState == ButterflyTileState.None).ToList();
			for (; missing > 0 && free.Count > 0; missing--)
			{
				var tile = free.TakeRandom(random);
				tile.ButterflyState = ButterflyTileState.Landed;
				landed.Add(tile);
			}
		}

		private void RemoveTile(TileModel tile)
		{
			tile.Clear();
			tiles.Remove(tile);
			var matchable = tile as MatchableTileModel;
			if (matchable != null)
			{
				FaceLookupTable.Remove(matchable);
			}
		}

		private static bool Fits(LuggageTileModel luggage, TrunkTileModel trunk)
		{
			return trunk.LuggageType == LuggageType.All || trunk.LuggageType == luggage.LuggageType;
		}

		/// <summary>
		/// A coloured trunk takes the luggage of its colour; an "All" trunk takes the luggage no
		/// coloured trunk takes.
		/// </summary>
		private int CountLuggageFor(TrunkTileModel trunk)
		{
			var luggage = tiles.OfType<LuggageTileModel>().ToList();
			if (trunk.LuggageType != LuggageType.All)
			{
				return luggage.Count(l => l.LuggageType == trunk.LuggageType);
			}
			var colours = tiles.OfType<TrunkTileModel>().Select(t => t.LuggageType).Where(t => t != LuggageType.All).ToList();
			return luggage.Count(l => !colours.Contains(l.LuggageType));
		}

		#endregion

		#region Board

		/// <summary>
		/// Links every tile to the tiles touching it on its layer (left, right, top, bottom) and to
		/// the tiles overlapping it one layer up or down.
		/// </summary>
		private void BuildNeighbours()
		{
			tiles.ForEach(t => t.ResetNeighbours());
			foreach (var a in tiles)
			{
				foreach (var b in tiles)
				{
					if (a == b)
					{
						continue;
					}
					var flag = GetNeighbourFlag(a.Bounds, b.Bounds);
					if (flag != NeighbourFlags.None)
					{
						a.AddNeighbour(flag, b);
					}
				}
			}
		}

		/// <summary>
		/// Where b lies seen from a, or None when they do not touch.
		/// </summary>
		private static NeighbourFlags GetNeighbourFlag(TileBounds a, TileBounds b)
		{
			var pa = a.Position;
			var pb = b.Position;
			bool overlapX = pa.X < b.RightX && a.RightX > pb.X;
			bool overlapY = pa.Y < b.BottomY && a.BottomY > pb.Y;
			if (pa.Z == pb.Z)
			{
				if (overlapY && b.RightX == pa.X) return NeighbourFlags.Left;
				if (overlapY && pb.X == a.RightX) return NeighbourFlags.Right;
				if (overlapX && b.BottomY == pa.Y) return NeighbourFlags.Top;
				if (overlapX && pb.Y == a.BottomY) return NeighbourFlags.Bottom;
				return NeighbourFlags.None;
			}
			if (overlapX && overlapY)
			{
				if (pb.Z == a.TopZ + 1) return NeighbourFlags.UpperLayer;
				if (pa.Z == b.TopZ + 1) return NeighbourFlags.LowerLayer;
			}
			return NeighbourFlags.None;
		}

		/// <summary>
		/// Gives the random-face tiles their faces, one face per pair of tiles that are free
		/// together in a simulated clearing of the board. The first pairs become bombs for the bomb
		/// boost.
		/// </summary>
		private void DealFaces(List<TileData> datas, int bombs)
		{
			var randomFaces = datas.Where(d => d.Type == TileType.Face && d.FaceType == FaceType.Random).ToList();
			if (randomFaces.Count == 0)
			{
				return;
			}
			var created = datas.Select(d => new { d, t = TileModel.Create(d) }).Where(x => x.t != null).ToList();
			tiles.AddRange(created.Select(x => x.t));
			BuildNeighbours();
			var byTile = created.ToDictionary(x => x.t, x => x.d);
			var order = PlanClearingOrder(created.Where(x => randomFaces.Contains(x.d)).Select(x => x.t).ToList());
			tiles.Clear();
			var faces = new List<FaceType>();

			for (int i = 0; i + 1 < order.Count; i += 2)
			{
				var a = byTile[order[i]];
				var b = byTile[order[i + 1]];
				if (bombs > 0)
				{
					a.Type = b.Type = TileType.Special;
					a.SpecialType = b.SpecialType = SpecialType.Bomb;
					bombs -= 2;
					continue;
				}
				var face = NextFace(faces);
				a.FaceType = Variant(face);
				b.FaceType = Variant(face);
			}
			if (order.Count % 2 == 1)
			{
				byTile[order[order.Count - 1]].FaceType = Variant(NextFace(faces));
			}
		}

		/// <summary>
		/// Faces are drawn from a shuffled set, so pairs share a lookup number only once every one
		/// is used.
		/// </summary>
		private FaceType NextFace(List<FaceType> faces)
		{
			if (faces.Count == 0)
			{
				faces.AddRange(DealtFaces.ToList().Shuffle(random));
			}
			var face = faces[faces.Count - 1];
			faces.RemoveAt(faces.Count - 1);
			return face;
		}

		/// <summary>
		/// Any flower for a flower, any season for a season, else the face itself.
		/// </summary>
		private FaceType Variant(FaceType face)
		{
			int number = FaceTileModel.GetLookUpNumber(face);
			return AllFaces.Where(f => FaceTileModel.GetLookUpNumber(f) == number).ToList().Random(random);
		}

		/// <summary>
		/// Orders the slots so that each following two are free together while the board is
		/// cleared in that order; the other tiles are taken off whenever they are free. Tries a few
		/// random orders and keeps the one that pairs the most; the board is restored afterwards.
		/// </summary>
		private List<TileModel> PlanClearingOrder(List<TileModel> slots)
		{
			List<TileModel> best = null;
			int bestPaired = -1;
			for (int attempt = 0; attempt < DealAttempts && bestPaired < slots.Count - 1; attempt++)
			{
				var order = new List<TileModel>();
				var rest = tiles.Except(slots).Where(t => !(t is BlockTileModel)).ToList();
				bool progress = true;
				while (progress)
				{
					progress = false;
					var free = slots.Where(t => !t.IsCleared && !t.IsBlocked).ToList();
					if (free.Count >= 2)
					{
						var a = free.TakeRandom(random);
						var b = free.TakeRandom(random);
						a.Clear();
						b.Clear();
						order.Add(a);
						order.Add(b);
						progress = true;
						continue;
					}
					foreach (var other in rest.Where(t => !t.IsCleared && !t.IsBlocked).ToList())
					{
						other.Clear();
						progress = true;
					}
				}
				int paired = order.Count;
				order.AddRange(slots.Where(t => !t.IsCleared).ToList().Shuffle(random));
				tiles.ForEach(t => t.Reset());
				BuildNeighbours();
				if (paired > bestPaired)
				{
					best = order;
					bestPaired = paired;
				}
			}
			return best;
		}

		/// <summary>
		/// Pairs matching tiles; a group of odd size leaves one tile out.
		/// </summary>
		private static List<Tuple<MatchableTileModel, MatchableTileModel>> PairUp(List<MatchableTileModel> sorted)
		{
			var pairs = new List<Tuple<MatchableTileModel, MatchableTileModel>>();
			for (int i = 0; i + 1 < sorted.Count; i++)
			{
				if (sorted[i].Matches(sorted[i + 1]))
				{
					pairs.Add(new Tuple<MatchableTileModel, MatchableTileModel>(sorted[i], sorted[i + 1]));
					i++;
				}
			}
			return pairs;
		}

		#endregion
	}
}
