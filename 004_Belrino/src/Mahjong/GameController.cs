/*
 * Runs one level from StartLevel until it is won, lost or quit. StartLevel picks a seed, builds
 * the GameModel and one TileView per model tile. Taps go through Model.SelectTile and power-ups
 * through Model.UseSpecial, and each result is routed to HandleTileResult, ApplySpecial or
 * ShowMatch, which take the views of gone tiles out of tileViews and play their effects. Each
 * board update ends in HandleBoardUpdate, which syncs the score and highlights and reacts to a win
 * or loss. levelRunning gates input and Update, and is cleared before an end popup opens, so later
 * updates do not report the end again.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Belrino.Mahjong.Sampling;
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Runs a level in the game scene: builds the board's tile views from the GameModel, turns taps
	/// and power-ups into moves, plays their effects, keeps the HUD, the tracking and the tutorials
	/// informed and ends the level through the continue, fail or win popup and back to the level
	/// start location.
	/// </summary>
	public class GameController : MonoBehaviour, IBackButtonListener
	{
		#region Serialized

		[SerializeField] private GameView view;
		[SerializeField] private GameUIManager gameUI;
		[SerializeField] private PowerUpManager powerUpManager;
		[SerializeField] private TileSetData tileSetData;
		[SerializeField] private FaceTileView faceTilePrefab;
		[SerializeField] private GoldenTileView goldenTilePrefab;
		[SerializeField] private TeddyTileView teddyTilePrefab;
		[SerializeField] private BlockTileView blockTilePrefab;
		[SerializeField] private TrunkTileView trunkTilePrefab;
		[SerializeField] private LuggageTileView luggageTilePrefab;
		[SerializeField] private SpecialTileView specialTilePrefab;
		[SerializeField] private MatchEffect matchEffectPrefab;
		[SerializeField] private ShuffleEffect shuffleEffect;
		[SerializeField] private Transform shuffleTransform;
		/// <summary>
		/// Seconds Win waits after starting the bonus effects before it stores the result and opens
		/// the win popup.
		/// </summary>
		[SerializeField] private float endOfLevelDelay = 1.5f;

		#endregion

		#region Fields

		/// <summary>
		/// Holds only the tiles still shown. RemoveView drops a tile when its effect starts, which
		/// is why other code checks ContainsKey first.
		/// </summary>
		private readonly Dictionary<TileModel, TileView> tileViews = new Dictionary<TileModel, TileView>();
		private readonly LevelTracking tracking = new LevelTracking();
		private LevelData level;
		private LevelContext context;
		/// <summary>
		/// Found in the scene on each StartLevel and used to leave the level after a quit, a fail
		/// or a win.
		/// </summary>
		private ILevelStartLocation levelStarter;
		private bool levelRunning;
		private bool highlightPlayable;
		/// <summary>
		/// Hint pairs a hint special may still show; UpdateHighlights takes one each time it picks
		/// a new pair.
		/// </summary>
		private int hintsLeft;
		private TileDataTuple hintPair;
		private int continueCount;
		/// <summary>
		/// The score the HUD already shows. For example, if the model holds 150 and this holds 100,
		/// SyncScore adds 50 and stores 150.
		/// </summary>
		private int shownScore;

		#endregion

		#region Properties

		private static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
		private static GameConfiguration.GameConfigurationWrapper GameConfiguration { get { return DataFramework.Instance.GameConfig.GameConfiguration; } }
		private static PopupManager PopupManager { get { return PopupManager.Instance; } }
		private static AudioController AudioController { get { return AudioController.Instance; } }

		public GameView View
		{
			get { return view; }
		}

		public GameModel Model { get; private set; }

		/// <summary>
		/// Taps and power-ups are ignored while no level runs or the level has ended.
		/// </summary>
		public bool BlockInput
		{
			get { return !levelRunning || Model == null || Model.State != GameState.Ongoing; }
		}

		#endregion

		#region Level

		/// <summary>
		/// Starts the level with the boosts chosen in the context. The seed is the context's test or
		/// butterfly seed, else one of the level's seeds for the wanted win chance.
		/// </summary>
		public void StartLevel(LevelData level, LevelContext context)
		{
			Assert.IsTrue(level != null, "level != null");
			Assert.IsTrue(context != null, "context != null");

			// Destroys the previous level's views before this level's model and board replace
			// them.
			ClearBoard();
			this.level = level;
			this.context = context;
			this.levelStarter = FindObjectOfType<LevelMapBehaviour>();
			var index = level.WorldLevelIndex;
			var goods = GameConfiguration.goods;

			bool retryThresholdReached = false;
			// A nonzero test seed wins; otherwise the butterfly seed is taken, and on a normal
			// level a zero seed is then replaced by the world data's choice.
			Seed seed = context.testSeed.seed != 0 ? context.testSeed : context.butterflySeed;
			if (!context.IsButterlyLevel)
			{
				var setting = UserData.Progress.Worlds[index.worldIndex].Levels[index.levelIndex];
				// Hard levels take their minimum retries from the configuration, others from the
				// level. For example, with a minimum of 3 and 3 earlier retries, the threshold
				// counts as reached.
				int minRetries = level.IsHard ? GameConfiguration.GetLevelRetryInformation(level).minRetryCountHard : level.MinRetryCount;
				retryThresholdReached = setting.Retries >= minRetries;
				if (seed.seed == 0)
				{
					// The world data gets whether the retry threshold was reached and whether the
					// level was ever won, since MaxScore above 0 marks a won level.
					seed = DataFramework.Instance.AssetBundleManager.CurrentWorldData.GetSeedForLevel(level, retryThresholdReached, setting.MaxScore > 0);
				}
				// Raised only after the threshold check, so this attempt counts from the next
				// start on.
				setting.Retries++;
				UserData.NonPersistent.LevelIndex = index.levelIndex;
			}

			Model = new GameModel(level, seed.seed, context.boosts, goods.boostBombs.bombCount, context.butterflyCount);
			Model.ComboDurationMultiplier = context.boosts.HasFlag(BoostTypes.ScoreMultiplier) ? (float)goods.boostScore.timeMultiplier : 1f;
			Model.TimeSpecialSeconds = (float)goods.powerUpTime.specialSeconds;
			Model.TimePowerUpSeconds = (float)goods.powerUpTime.powerUpSeconds;
			highlightPlayable = context.boosts.HasFlag(BoostTypes.HighlightPlayableTiles);
			// Per-level state is reset here because the same controller runs every level.
			hintsLeft = 0;
			hintPair = null;
			continueCount = 0;
			shownScore = 0;

			BuildBoard();
			gameUI.SetActive(true);
			gameUI.ResetGameUI(level);
			gameUI.SetActiveButterflyCounter(context.IsButterlyLevel);
			// Runs after the model exists, because the timed goal reads Model.IsTimed.
			SetGoals();
			powerUpManager.Reset();
			powerUpManager.InitPowerUps(level);

			DataFramework.Instance.ScreenObserver.CurrentPlayedAbsoluteLevelNumber = level.AbsoluteLevelNumber;
			UserData.Consumables.HandleLevelStart(UserData.Consumables.UnlimitedHeartsActive);
			tracking.ResetValues();
			tracking.LevelStarted(UserData.Progress, context, Model, seed.winChance, retryThresholdReached, level);

			// Set before Model.Begin is handled, because HandleBoardUpdate reacts to a loss only
			// while the level runs.
			levelRunning = true;
			HandleBoardUpdate(Model.Begin());
			StepFTUE(FTUEGameState.LevelStart);
		}

		/// <summary>
		/// Leaves the level from the options: the level counts as cancelled and costs the heart.
		/// </summary>
		public void QuitLevel()
		{
			if (Model == null)
			{
				return;
			}
			// Cleared first so Update and input stop before the level is left.
			levelRunning = false;
			StepFTUE(FTUEGameState.Quit);
			tracking.LevelCompleted(LevelCompletedResultState.Cancelled, context, Model, level);
			UserData.Consumables.HandleLevelQuit(LeaveLevelType.Quit);
			levelStarter.LeaveLevel(LeaveLevelType.Quit, new UserProgress.ProgressStruct { PlayedButterFlyLevel = context.IsButterlyLevel });
		}

		public void Pause()
		{
			FreezeTime();
		}

		public void FreezeTime()
		{
			if (Model != null)
			{
				Model.IsFrozen = true;
			}
			gameUI.PauseComboCounterFalldown(true);
		}

		public void UnfreezeTime()
		{
			if (Model != null)
			{
				Model.IsFrozen = false;
			}
			gameUI.PauseComboCounterFalldown(false);
		}

		/// <summary>
		/// The highlight boost bought in the level: every playable pair stays marked.
		/// </summary>
		public void AddHighlightBoost()
		{
			highlightPlayable = true;
			UpdateHighlights();
		}

		/// <summary>
		/// A power-up button (the SpecialType as int) after the power-up was paid.
		/// </summary>
		public void OnSpecialButtonClicked(int specialType)
		{
			// The button passes the power-up as an int, which is cast back to SpecialType.
			var type = (SpecialType)specialType;
			tracking.IncreasePowerUpsUsage(type);
			StepFTUE(FTUEGameState.PowerUpUsed);
			// Drops any selection before the power-up changes the board.
			Deselect(Model.Deselect());
			ApplySpecial(Model.UseSpecial(type));
			UpdateGoals();
		}

		/// <summary>
		/// The continue popup used its power-up: the level goes on with it. A continue that does not
		/// end the loss offers the continue (or the fail) again once the popup has closed.
		/// </summary>
		public void OnContinueAccepted(SpecialType type)
		{
			continueCount++;
			tracking.IncreaseContinueCount();
			ApplySpecial(Model.UseSpecial(type));
			UpdateGoals();
			// The level runs again only if the continue left the game ongoing.
			levelRunning = Model.State == GameState.Ongoing;
			if (Model.State == GameState.Lost)
			{
				// Invoke calls OnLost by name with zero delay, so it runs later rather than inside
				// this call, and renaming OnLost would break this call without a compile error.
				Invoke("OnLost", 0f);
			}
		}

		/// <summary>
		/// No continue: the level is lost, the heart is gone and the fail popup offers a retry.
		/// </summary>
		public void OnContinueDeclined()
		{
			tracking.LevelCompleted(LevelCompletedResultState.Lost, context, Model, level);
			UserData.Consumables.ApplyTempHeartLoss();
			PopupManager.ShowPU(PopupType.Fail, OpenFlags.None, new FailPUData
			{
				gameController = this,
				levelStarter = levelStarter,
				level = level,
				levelContext = context,
				levelResult = CreateLevelResult()
			});
		}

		#endregion

		#region Moves

		private void OnTileClicked(TileView tile)
		{
			// The tutorial may allow only one tile position; any other tap is ignored.
			if (BlockInput || !FTUEManager.Instance.AllowTileClick(tile.Model.Bounds.Position))
			{
				return;
			}
			HandleTileResult(Model.SelectTile(tile.Model));
		}

		private void HandleTileResult(TileResult result)
		{
			if (result is TileBlockedResult)
			{
				// The blocked sound plays only when ShowShake reports that the shake was shown.
				if (tileViews[result.Tile].ShowShake())
				{
					AudioController.PlayAudio(SoundEffectType.BlockedTileTouched);
				}
			}
			else if (result is SelectTileResult)
			{
				var select = (SelectTileResult)result;
				// On a mismatch, the earlier tile is deselected and shaken before the new one
				// shows as selected.
				if (select.TileToDeselect != null)
				{
					Deselect(select.TileToDeselect);
					tileViews[select.TileToDeselect.Tile].ShowSmallShake();
					StepFTUE(FTUEGameState.MisMatch);
				}
				tileViews[result.Tile].ShowSelect();
				AudioController.PlayAudio(SoundEffectType.TileSelected);
				StepFTUE(FTUEGameState.Selection);
			}
			else if (result is DeselectTileResult)
			{
				Deselect((DeselectTileResult)result);
			}
			else if (result is MatchTileResult)
			{
				var match = ((MatchTileResult)result).MatchResult;
				// A golden pair steps the tutorial as a gold match, any other pair as a plain
				// match.
				StepFTUE(match.TileA is GoldenTileModel ? FTUEGameState.GoldMatch : FTUEGameState.Match);
				ShowMatch(match);
			}
			else if (result is SpecialTileResult)
			{
				var special = (SpecialTileResult)result;
				// The special tile's view leaves tileViews before its effect plays.
				var specialView = (SpecialTileView)RemoveView(special.Tile);
				RunEffect(specialView.ShowSpecialEffect());
				if (special.SpecialResult is BombSpecialResult || special.SpecialResult is HintSpecialResult)
				{
					StepFTUE(special.SpecialResult is BombSpecialResult ? FTUEGameState.BombTile : FTUEGameState.HintTile);
				}
				ApplySpecial(special.SpecialResult);
				var bomb = special.SpecialResult as BombSpecialResult;
				// A bomb that matched pairs already had its board updates run by ShowMatch for
				// each pair; otherwise the special's own update is handled here.
				if (bomb == null || !bomb.MatchResults.Any())
				{
					HandleBoardUpdate(special.UpdateBoardResult);
				}
			}
			UpdateGoals();
		}

		private void Deselect(DeselectTileResult result)
		{
			// The result can be null when nothing was selected, and the tile's view may already be
			// gone.
			if (result != null && tileViews.ContainsKey(result.Tile))
			{
				tileViews[result.Tile].ShowDeselect();
			}
		}

		/// <summary>
		/// The pair slides together and vanishes; its board update follows at once.
		/// </summary>
		private void ShowMatch(MatchResult match)
		{
			// Both views leave tileViews, so later board updates no longer touch them, and the
			// match effect takes them over.
			var tileA = RemoveView(match.TileA);
			var tileB = RemoveView(match.TileB);
			var effect = Instantiate(matchEffectPrefab, view.transform, false);
			effect.ShowMatchEffectSelf(new MatchEffectData(this, tileA, tileB, match.Score, new List<Action>()));
			gameUI.UpdateComboCounter(match.ComboCount);
			if (match.Butterflies > 0)
			{
				gameUI.TriggerSpinCurrencyAnimation("x" + Model.ButterfliesCollected);
			}
			// Some matches carry no board update.
			if (match.UpdateBoardResult != null)
			{
				HandleBoardUpdate(match.UpdateBoardResult);
			}
		}

		/// <summary>
		/// Shows the outcome of a bomb, hint, shuffle or time special.
		/// </summary>
		private void ApplySpecial(SpecialResult result)
		{
			if (result is BombSpecialResult)
			{
				gameUI.ShowRayEffect();
				AudioController.PlayAudio(SoundEffectType.BombEffect);
				((BombSpecialResult)result).MatchResults.ForEach(ShowMatch);
			}
			else if (result is HintSpecialResult)
			{
				AudioController.PlayAudio(SoundEffectType.SpecialHint);
				hintsLeft = ((HintSpecialResult)result).RemainingHighlights;
				UpdateHighlights();
			}
			else if (result is ShuffleSpecialResult)
			{
				var shuffle = (ShuffleSpecialResult)result;
				// Keyed by each view's old position, so the lookup must happen before any view
				// takes its new bounds.
				var byPosition = tileViews.Values.ToDictionary(v => v.Bounds.Position);
				var moved = shuffle.ShuffledPositions.Select(p => byPosition[p.Item1]).ToList();
				foreach (var tile in moved)
				{
					// Each moved view takes the model's new bounds and a sort order that fits
					// them.
					tile.Bounds = tile.Model.Bounds;
					tile.SortingOrder = GetSortingOrder(tile.Bounds);
				}
				if (moved.Count > 0)
				{
					shuffleEffect.ShowShuffleEffectSelf(new ShuffleEffectData(this, moved, shuffleTransform));
				}
				HandleBoardUpdate(shuffle.UpdateBoardResult);
			}
		}

		/// <summary>
		/// Freed teddies, opened and finished trunks, packed luggage and tiles whose blocked state
		/// changed, then the end of the level when the update decided it.
		/// </summary>
		private void HandleBoardUpdate(UpdateBoardResult update)
		{
			// Blocked-state changes are applied only to tiles that still have a view.
			update.TileBlockedUpdateResults.Where(r => tileViews.ContainsKey(r.Tile)).ToList()
				.ForEach(r => tileViews[r.Tile].UpdateFromModel());
			foreach (var teddy in update.FreeTeddyResults)
			{
				RunEffect(((TeddyTileView)RemoveView(teddy.Tile)).ShowTeddyEffect());
			}
			foreach (var trunk in update.OpenedTrunkResults)
			{
				((TrunkTileView)tileViews[trunk.Tile]).OpenTrunk();
			}
			// ToArray runs the selector now, so the luggage views are removed at once and not when
			// the commands later run.
			var packing = update.PackedLuggageResults.Select(p =>
			{
				var luggage = (LuggageTileView)RemoveView(p.Tile);
				var trunk = (TrunkTileView)tileViews[p.TrunkToMatch.Tile];
				return Commands.Coroutine(() => luggage.ShowLuggageEffect(trunk));
			}).ToArray();
			var closing = update.FinishedTrunkResults.Select(t =>
			{
				var trunk = (TrunkTileView)RemoveView(t.Tile);
				return Commands.Coroutine(() => trunk.CloseTrunk(trunk));
			}).ToArray();
			if (packing.Length > 0 || closing.Length > 0)
			{
				// All luggage is packed in parallel, and only then do the finished trunks close.
				RunEffect(Commands.Sequence(Commands.Parallel(packing), Commands.Parallel(closing)));
			}

			SyncScore();
			UpdateHighlights();
			if (update.GameState == GameState.Won)
			{
				// Cleared before the win coroutine starts, so Update and input stop while the win
				// plays.
				levelRunning = false;
				StartCoroutine(Win(update.TilesLeftOnWin));
			}
			else if (update.GameState == GameState.Lost && levelRunning)
			{
				OnLost();
			}
		}

		#endregion

		#region End of level

		/// <summary>
		/// Offers a continue: more time when the time ran out, else a shuffle, or a bomb when no
		/// shuffle can help.
		/// </summary>
		private void OnLost()
		{
			levelRunning = false;
			// Time runs out first in priority; otherwise a shuffle is offered if one can help,
			// else a bomb.
			var type = Model.TimeIsUp ? SpecialType.Time : Model.CanShuffle ? SpecialType.Shuffle : SpecialType.Bomb;
			PopupManager.ShowPU(PopupType.Continue, OpenFlags.KeepLevelUI, new ContinuePUData
			{
				gameController = this,
				continueCount = continueCount,
				specialType = type,
				tilesLeft = Model.Tiles.Count(),
				butterflies = Model.ButterfliesCollected,
				isHard = level.IsHard,
				isButterflyLevel = context.IsButterlyLevel
			});
		}

		/// <summary>
		/// Pays the bonus for each tile left, lets the effects play, stores the result (stars,
		/// next level) and shows the win ceremony, whose close leads back to the map.
		/// </summary>
		private IEnumerator Win(List<TileModel> tilesLeft)
		{
			StepFTUE(FTUEGameState.Won);
			AudioController.PlayAudio(SoundEffectType.LevelWon);
			// Only tiles that still have a view get a bonus effect, and each effect takes over its
			// removed view.
			foreach (var tile in tilesLeft.Where(t => tileViews.ContainsKey(t)).ToList())
			{
				var effect = Instantiate(matchEffectPrefab, view.transform, false);
				effect.ShowBonusScoreEffectSelf(new MatchEffectData(this, RemoveView(tile), null, GameModel.TileLeftOnWinScore, new List<Action>()));
				AudioController.PlayAudio(SoundEffectType.BonusScoreForTilesLeft);
			}
			// Brings the HUD up to Model.GameScore once the bonus effects have started.
			SyncScore();
			yield return new WaitForSeconds(endOfLevelDelay);

			var progress = new UserProgress.ProgressStruct();
			var result = CreateLevelResult();
			bool firstWin = false;
			if (context.IsButterlyLevel)
			{
				progress.PlayedButterFlyLevel = true;
			}
			else
			{
				var index = level.WorldLevelIndex;
				var setting = UserData.Progress.Worlds[index.worldIndex].Levels[index.levelIndex];
				// A level never won before has a MaxScore of 0 or less.
				firstWin = setting.MaxScore <= 0;
				int oldStars = setting.StarCount;
				progress.StarCountOld = UserData.Progress.StarCount();
				// Stores at least 1, so a zero score still leaves MaxScore above 0 and the level
				// counts as won on later starts.
				setting.Won((uint)Math.Max(1, Model.GameScore), result.starCount, level.AbsoluteLevelNumber);
				progress.StarCountNew = UserData.Progress.StarCount();
				progress.MergeLevelProgress(UserData.Progress.UnlockNextLevelOrWorldByLevelWon(index.worldIndex, index.levelIndex));
				// Set only when this win gives more stars than the level had before.
				result.isNewStar = result.starCount > oldStars;
			}
			UserData.Consumables.HandleLevelQuit(LeaveLevelType.Win);
			tracking.LevelCompleted(LevelCompletedResultState.Won, context, Model, level);

			PopupManager.ShowPU(PopupType.Win, OpenFlags.None, new WinPuData
			{
				levelStarter = levelStarter,
				progress = progress,
				level = level,
				levelResult = result,
				wasFirstWinOfLevel = firstWin
			});
		}

		private LevelResultData CreateLevelResult()
		{
			return new LevelResultData
			{
				butterflyMode = context.IsButterlyLevel,
				score = Model.GameScore,
				starScores = level.StarScores,
				starCount = level.GetStarsForScore(Model.GameScore),
				butterFlyCount = Model.ButterfliesCollected
			};
		}

		#endregion

		#region Board

		private void BuildBoard()
		{
			// The layout gets every tile's bounds before any view is placed, so
			// GetLocalPositionForTile can use it.
			view.Layout(Model.Tiles.Select(t => t.Bounds), tileSetData.DepthOffset);
			foreach (var tile in Model.Tiles)
			{
				var tileView = Instantiate(GetPrefab(tile), view.transform, false);
				tileView.Init(tileSetData, tile);
				tileView.Bounds = tile.Bounds;
				tileView.transform.localPosition = view.GetLocalPositionForTile(tileView);
				tileView.SortingOrder = GetSortingOrder(tile.Bounds);
				// Taps on this view reach the controller until RemoveView clears the handler.
				tileView.Clicked = OnTileClicked;
				var trunk = tile as TrunkTileModel;
				if (trunk != null)
				{
					((TrunkTileView)tileView).SetGoal(Model.GetTrunkGoal(trunk));
				}
				tileViews.Add(tile, tileView);
			}
		}

		private TileView GetPrefab(TileModel tile)
		{
			// Any model type not listed falls through to the special tile prefab.
			if (tile is FaceTileModel) return faceTilePrefab;
			if (tile is GoldenTileModel) return goldenTilePrefab;
			if (tile is TeddyTileModel) return teddyTilePrefab;
			if (tile is BlockTileModel) return blockTilePrefab;
			if (tile is TrunkTileModel) return trunkTilePrefab;
			if (tile is LuggageTileModel) return luggageTilePrefab;
			return specialTilePrefab;
		}

		/// <summary>
		/// Upper layers draw over lower ones; on a layer, tiles further down and right draw over the
		/// others.
		/// </summary>
		private static int GetSortingOrder(TileBounds bounds)
		{
			// For example, position X 3, Y 2, Z 1 gives 1000 + 40 + 3 = 1043. The order holds
			// while X stays below 20 and Y * 20 + X below 1000.
			return bounds.Position.Z * 1000 + bounds.Position.Y * 20 + bounds.Position.X;
		}

		private void ClearBoard()
		{
			foreach (var tile in tileViews.Values)
			{
				Destroy(tile.gameObject);
			}
			tileViews.Clear();
		}

		private TileView RemoveView(TileModel tile)
		{
			// The indexer throws when the tile has no view, so callers must pass only tiles still
			// shown.
			var tileView = tileViews[tile];
			tileViews.Remove(tile);
			// A tap on a view that is playing its effect does nothing.
			tileView.Clicked = null;
			return tileView;
		}

		private void RunEffect(IEnumerator<CommandDelegate> effect)
		{
			RunEffect(Commands.Coroutine(() => effect));
		}

		private void RunEffect(CommandDelegate effect)
		{
			// Each effect runs in its own queue, so effects play side by side.
			var queue = new CommandQueue("GameEffect");
			queue.Enqueue(effect);
			StartCoroutine(queue.WaitTillFinished());
		}

		#endregion

		#region HUD

		/// <summary>
		/// The gold, teddy and trunk goals, else the tile goal, plus the clock of a timed level.
		/// </summary>
		private void SetGoals()
		{
			var goal = level.GoalDefinition;
			// Any gold, teddy or trunk goal hides the tile goal.
			bool special = goal.GoldenTilesToClear > 0 || goal.TeddyTilesToClear > 0 || goal.TrunksToPack > 0;
			gameUI.SetActiveGoal(GoalDefinitions.Tiles, !special && goal.FaceTilesToClear > 0);
			gameUI.SetActiveGoal(GoalDefinitions.Gold, goal.GoldenTilesToClear > 0);
			gameUI.SetActiveGoal(GoalDefinitions.Teddy, goal.TeddyTilesToClear > 0);
			gameUI.SetActiveGoal(GoalDefinitions.Trunk, goal.TrunksToPack > 0);
			gameUI.SetActiveGoal(GoalDefinitions.Timed, Model.IsTimed);
			UpdateGoals();
		}

		private void UpdateGoals()
		{
			gameUI.UpdateGoalValue(GoalDefinitions.Tiles, Model.MatchGoalTilesLeft);
			gameUI.UpdateGoalValue(GoalDefinitions.Gold, Model.GoldGoalTilesLeft);
			gameUI.UpdateGoalValue(GoalDefinitions.Teddy, Model.TeddyGoalTilesLeft);
			gameUI.UpdateGoalValue(GoalDefinitions.Trunk, Model.TrunksLeft);
			if (Model.IsTimed)
			{
				gameUI.UpdateTime(TimeSpan.FromSeconds(Model.TimedSecondsLeft));
			}
		}

		private void SyncScore()
		{
			// The HUD score only rises; a model score at or below the shown one changes nothing.
			if (Model.GameScore > shownScore)
			{
				gameUI.IncreaseScore(Model.GameScore - shownScore);
				shownScore = Model.GameScore;
			}
		}

		/// <summary>
		/// Marks the playable pairs under the highlight boost and the current hint pair; a hint
		/// moves on to a new pair once its pair is gone.
		/// </summary>
		private void UpdateHighlights()
		{
			// The hint pair is dropped once either of its tiles is cleared or blocked.
			if (hintPair != null && (hintPair.Item1.IsCleared || hintPair.Item2.IsCleared || hintPair.Item1.IsBlocked || hintPair.Item2.IsBlocked))
			{
				hintPair = null;
			}
			if (hintPair == null && hintsLeft > 0)
			{
				// A hint is used only when a playable pair is found; with no pair, the count stays
				// for a later update.
				hintPair = Model.GetPlayablePair();
				if (hintPair != null)
				{
					hintsLeft--;
				}
			}
			// With the boost, every playable matching tile is marked; the hint pair is added to
			// that set.
			var marked = new HashSet<TileModel>(highlightPlayable ? Model.PlayableMatchingTiles.Cast<TileModel>() : Enumerable.Empty<TileModel>());
			if (hintPair != null)
			{
				marked.Add(hintPair.Item1);
				marked.Add(hintPair.Item2);
			}
			foreach (var pair in tileViews)
			{
				// Every view still shown is set, so views no longer marked lose their highlight.
				pair.Value.Hinted = marked.Contains(pair.Key);
			}
		}

		private static void StepFTUE(FTUEGameState state)
		{
			FTUEManager.Instance.StepCurrentFTUE<FTUEBase>(new FTUEBaseData { gameState = state });
		}

		#endregion

		#region Unity Methods

		/// <summary>
		/// The device's back button pauses a running level.
		/// </summary>
		public GoogleBackButtonState OnGoogleBackButtonPressed()
		{
			if (BlockInput)
			{
				// While input is blocked, the back button is left to other listeners.
				return GoogleBackButtonState.Dismissed;
			}
			powerUpManager.OnPause();
			return GoogleBackButtonState.Claimed;
		}

		private void Awake()
		{
			Assert.IsTrue(view != null, "view != null");
			Assert.IsTrue(gameUI != null, "gameUI != null");
			Assert.IsTrue(powerUpManager != null, "powerUpManager != null");
			Assert.IsTrue(tileSetData != null, "tileSetData != null");
			Assert.IsTrue(matchEffectPrefab != null, "matchEffectPrefab != null");
			Assert.IsTrue(shuffleEffect != null, "shuffleEffect != null");

			DataFramework.Instance.GoogleBackButtonManager.RegisterListener(this, BackButtonListener.GameController);
		}

		private void OnDestroy()
		{
			// On shutdown, DataFramework may already be gone.
			if (!DataFramework.IsNull)
			{
				DataFramework.Instance.GoogleBackButtonManager.RemoveListener(BackButtonListener.GameController);
			}
		}

		private void Update()
		{
			if (!levelRunning)
			{
				return;
			}
			tracking.Update(Time.deltaTime);
			// Read before Model.Update, so a combo that drops to zero in this frame resets the HUD
			// counter.
			bool comboRunning = Model.ComboCounter.Multiplier > 0;
			var state = Model.Update(Time.deltaTime);
			if (comboRunning && Model.ComboCounter.Multiplier == 0)
			{
				gameUI.ResetComboCounter();
			}
			if (Model.IsTimed)
			{
				gameUI.UpdateTime(TimeSpan.FromSeconds(Model.TimedSecondsLeft));
			}
			// The clock running out reports the loss here, not through a board update.
			if (state == GameState.Lost)
			{
				OnLost();
			}
		}

		#endregion
	}
}
