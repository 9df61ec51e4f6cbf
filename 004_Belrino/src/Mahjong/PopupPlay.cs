/*
 * Runs the pre-level play popup, where the player picks boosts and then starts or leaves a level.
 * UpdatePopup takes a PlayPUData and sets up the goal frames, the title, fonts and sprites for
 * normal, hard and butterfly levels, the boost availability and the challenge or tournament
 * warning. OnEnable reads that data, so UpdatePopup has to run before the popup is enabled; it
 * then resets the selection state, shows the shared friends ranking and starts at most one
 * tutorial. The boost handlers set and clear bits in selectedBoosts, buying bomb or score boosts
 * with gold when none are owned. OnPlay uses up the owned boosts the player chose, except those
 * given by a tutorial, and passes the selection to the play callback through the LevelContext once
 * the popup has closed.
 */
using System;
using System.Linq;
using I2.Loc;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
  public class PopupPlay : PopupBase
  {
    /// <summary>
    /// Vertical anchored position of the background for levels without butterflies.
    /// </summary>
    private static readonly float YPosNormal = 20;
    /// <summary>
    /// Has no initializer, so it keeps the float default of 0, and butterfly levels place the
    /// background at y = 0.
    /// </summary>
    private static readonly float YPosButter;
    /// <summary>
    /// Used when the daily challenge warning applies; it takes priority over the tournament-only
    /// text.
    /// </summary>
    private static readonly string ChallengeAndTournamentWarningLocTag = "pu_play_noChallengeAndTournaments";
    private static readonly string TournamentWarningLocTag = "pu_play_noTournament";
    /// <summary>
    /// Localized format strings for the title, filled in with the level number.
    /// </summary>
    private static readonly string Normal = "button_level";
    private static readonly string Hard = "pu_play_hard";

    #region properties
    /// <summary>
    /// Static shortcuts that go through DataFramework.Instance on every access.
    /// </summary>
    private static FBHandler FbHandler => DataFramework.Instance.FBHandler;
    private static VirtualGoodsHandler VGHandler => DataFramework.Instance.VirtualGoodsHandler;

    /// <summary>
    /// Ranking widget owned by PopupManager. OnEnable moves it into this popup and OnDisable hides
    /// it again.
    /// </summary>
    private FBFriendsRanking fbFriendRankings => PopupManager.FBFriendsRanking;
    /// <summary>
    /// Owned counts are read fresh from UserData on every access and are never cached.
    /// </summary>
    private static int BoostBombProductAmount => UserData.Consumables.GetBoostAmount(BoostTypes.TwoAdditionalBombs);

    private static int BoostScoreProductAmount => UserData.Consumables.GetBoostAmount(BoostTypes.ScoreMultiplier);

    private static int HighlightProductAmount => UserData.Consumables.GetBoostAmount(BoostTypes.HighlightPlayableTiles);
    #endregion

    #region data
    [SerializeField] private CollectableIndicators collectableIndicators;
    [SerializeField] private GoalIndicators goalIndicators;
    [SerializeField] private RewardedAdLoadingBehaviour adBehaviour;
    [SerializeField] private TMPro.TMP_Text levelText;
    [SerializeField] private GameObject playButton;
    [SerializeField] private Image banner;
    /// <summary>
    /// Matched by index with hardSprites and butterSprites, and Awake asserts that the lengths are
    /// equal.
    /// </summary>
    [SerializeField] private Image[] regularImages;
    [SerializeField] private Sprite[] hardSprites;
    [SerializeField] private Sprite[] butterSprites;
    [SerializeField] private InterfaceBoost bombBoost;
    [SerializeField, FormerlySerializedAs("comboBoost")] private InterfaceBoost scoreBoost;
    [SerializeField] private InterfaceBoost highlightBoost;
    [SerializeField] private TMPro.TMP_Text butterAmountText;
    [SerializeField] private HighlightBuyDialog highlightBuyDialog;
    [SerializeField] private TMPro.TMP_Text challengeWarning;
    [SerializeField] private GameObject butterflies;
    [SerializeField] private RectTransform bgTrans;
    [SerializeField] private Material normalFont;
    [SerializeField] private Material hardFont;
    [SerializeField] private Material butterFont;
    [SerializeField] private float frameWidthNormal;
    /// <summary>
    /// Applied instead of frameWidthNormal when the level has more than two goals.
    /// </summary>
    [SerializeField] private float frameWidthThreeGoals;
    [SerializeField] private RectTransform[] frames;
    /// <summary>
    /// True when a tutorial gave the highlight boost. OnPlay then doesn't take one from the
    /// player's stock, and the boost can't be deselected.
    /// </summary>
    private bool ftueInducedHighlight;
    /// <summary>
    /// While true, the bomb button toggles without the lock check or a purchase, and OnPlay
    /// consumes nothing.
    /// </summary>
    private bool bombBoostFTUERunning;
    private bool scoreBoostFTUERunning;
    private bool showHighlight;
    private bool showBomb;
    private bool showScore;
    private bool isQuittingApp;
    private bool hasAds;
    /// <summary>
    /// Bit flags of the chosen boosts. StartPlay copies them into LevelContext.boosts.
    /// </summary>
    private BoostTypes selectedBoosts;
    /// <summary>
    /// Set once OnPlay commits, so further taps on play, close, bomb or score do nothing. OnEnable
    /// clears it for the next showing.
    /// </summary>
    private bool blockInput;
    /// <summary>
    /// Reset in OnEnable. Either this flag or blockInput stops ClosePU and OnPlay.
    /// </summary>
    private bool blockPlayAndClose;
    private PlayPUData playPUData;
    /// <summary>
    /// Original sprites of regularImages, captured once so that a normal level can restore them
    /// after a hard or butterfly level swapped them.
    /// </summary>
    private Sprite[] regularSprites;
    #endregion

    protected override void UpdatePopup(PopupDataBase newData)
    {
      // Data of any other type would also fail the cast below with an InvalidCastException.
      Assert.IsTrue(newData is PlayPUData, "data is PlayPUData");
      playPUData = (PlayPUData) newData;
      OnClose = playPUData.onClose;
      // UpdateGoals returns the goal count. With 3 goals every frame gets frameWidthThreeGoals;
      // with 1 or 2 it gets frameWidthNormal. The height is kept in both cases.
      int maxGoals = goalIndicators.UpdateGoals(playPUData.level);
      if (maxGoals > 2)
        frames.Foreach(f => f.sizeDelta = new Vector2(frameWidthThreeGoals, f.sizeDelta.y));
      else
        frames.Foreach(f => f.sizeDelta = new Vector2(frameWidthNormal, f.sizeDelta.y));
      HandleSpecialLevelInformation(playPUData);
      // Each boost is shown only once the player has reached it or has played its tutorial (see
      // ReachedBoost).
      showHighlight = ReachedBoost(BoostTypes.HighlightPlayableTiles);
      showBomb = ReachedBoost(BoostTypes.TwoAdditionalBombs);
      // Also read in OnEnable, where a missing rewarded ad hides the highlight's gold object.
      hasAds = GameConfig.AdsConfiguration.HasAnyRewardedAdId();
      highlightBuyDialog.SetActiveAdMode(hasAds);
      showScore = ReachedBoost(BoostTypes.ScoreMultiplier);
      // A butterfly seed above 0 marks a butterfly level: the butterflies show and the
      // collectables are hidden. A seed of 0 or below shows the collectables of this level index
      // instead.
      butterflies.SetActive(playPUData.levelContext.butterflySeed.seed > 0);
      bool showCollectables = playPUData.levelContext.butterflySeed.seed <= 0;
      if (showCollectables)
      {
        var worldData = DataFramework.Instance.AssetBundleManager.CurrentWorldData;
        var collectables = worldData.AcquirableCollectables(playPUData.level.WorldLevelIndex.levelIndex);
        collectableIndicators.UpdateCollectables(collectables);
      }

      collectableIndicators.gameObject.SetActive(showCollectables);
      if (showHighlight)
        EnableHighlight();
      else
        DisableHighlight();

      bombBoost.SetEnabled(showBomb);
      scoreBoost.SetEnabled(showScore);
      var minGleaderboardLvl = GameConfig.GameConfiguration.ui.leaderboards.minLevel;
      // Example: if the daily challenges start at absolute level 20 and the player has reached
      // them, replaying level 12 gives true and shows the challenge warning.
      var showChallengeSceen = playPUData.level.AbsoluteLevelNumber <= DataFramework.Instance.Challenges.MinDailyChallengesAbsLevelIndex() &&
                               DataFramework.Instance.Challenges.MinDailyChallengesLevelReached();
      // Example: with a leaderboard minLevel of 30 and a furthest progress of absolute level 35,
      // replaying level 25 shows the tournament warning.
      var showTournamentSceen = playPUData.level.AbsoluteLevelNumber <= minGleaderboardLvl && GameConfig.Worlds.GetAbsoluteLevelIndex(UserData.Progress.Max) >= minGleaderboardLvl;
      challengeWarning.gameObject.SetActive(showChallengeSceen || showTournamentSceen);
      // When only the tournament case holds, the tournament text is used. When neither holds, the
      // text is still set, but the object stays hidden.
      challengeWarning.text = ScriptLocalization.Get(showChallengeSceen ? ChallengeAndTournamentWarningLocTag : TournamentWarningLocTag);
      // Static flag kept until the next UpdatePopup. It is true exactly when the challenge warning
      // applies.
      Challenges.BlockDailyChallengeProgress = showChallengeSceen;
      // Runs after the boosts are enabled or disabled above, and each handler skips a boost whose
      // IsLocked is true.
      OnScoreBoostProductAmountChanged(null);
      OnBombBoostProductAmountChanged(null);
      OnHighlightProductAmountChanged(null);
    }

    /// <summary>
    /// Sets the title, its font material and the frame sprites. Butterfly levels come first, then
    /// hard, then normal.
    /// </summary>
    private void HandleSpecialLevelInformation(PlayPUData playData)
    {
      string locKey = playData.isHard ? Hard : Normal;
      if (playData.levelContext.butterflySeed.seed > 0)
        levelText.text = ScriptLocalization.Get("pu_butterflies_play");
      else
        levelText.text = string.Format(ScriptLocalization.Get(locKey), playData.levelNumber);

      // cache sprites to make the easily resetable
      if (regularSprites.IsNullOrEmpty())
      {
        // Filled only when the cache is empty, which is before any swap below, so it holds the
        // prefab's original sprites.
        regularSprites = new Sprite[regularImages.Length];
        for (int i = 0; i < regularImages.Length; i++) regularSprites[i] = regularImages[i].sprite;
      }

      if (playData.levelContext.butterflySeed.seed > 0)
      {
        levelText.fontSharedMaterial = butterFont;
        butterAmountText.text = string.Format(ScriptLocalization.Get("pu_play_butterCount"), playData.levelContext.butterflyCount);
        // Relies on butterSprites being at least as long as regularImages, which Awake asserts.
        for (int i = 0; i < regularImages.Length; i++) regularImages[i].sprite = butterSprites[i];
      }
      else
      {
        levelText.fontSharedMaterial = playData.isHard ? hardFont : normalFont;
        for (int i = 0; i < regularImages.Length; i++)
          regularImages[i].sprite = playData.isHard ? hardSprites[i] : regularSprites[i];
      }
    }

    private void EnableHighlight() => highlightBoost.SetEnabled(true);

    private void DisableHighlight() => highlightBoost.SetEnabled(false);

    /// <summary>
    /// Resets the per-showing state each time the popup becomes active. It reads playPUData, so
    /// UpdatePopup must have run first.
    /// </summary>
    private new void OnEnable()
    {
      bombBoostFTUERunning = false;
      ftueInducedHighlight = false;
      scoreBoostFTUERunning = false;

      blockInput = false;
      blockPlayAndClose = false;
      selectedBoosts = BoostTypes.None;
      // Indices into UserData.Progress.Worlds, used to fetch the stored best score and star count.
      int world = playPUData.level.WorldLevelIndex.worldIndex;
      int level = playPUData.level.WorldLevelIndex.levelIndex;
      // Gives the friends ranking the player's best result and the three star thresholds of this
      // level.
      LevelResultData resultData =
        new LevelResultData
        {
          score = UserData.Progress.Worlds[world].Levels[level].MaxScore,
          starCount = UserData.Progress.Worlds[world].Levels[level].StarCount,
          starScores = new[]
          {
            playPUData.level.FirstStarScore,
            playPUData.level.SecondStarScore,
            playPUData.level.ThirdStarScore
          }
        };

      // Butterfly levels get no friends ranking, only the background offset.
      if (playPUData.levelContext.butterflySeed.seed <= 0)
      {
        bgTrans.anchoredPosition = new Vector2(0, YPosNormal);
        fbFriendRankings.transform.SetParent(transform, false);
        fbFriendRankings.gameObject.SetActive(true);
        WorldLevelIndex index = new WorldLevelIndex(world, level);
        fbFriendRankings.Init(index, resultData);
        // As the last sibling, the ranking is drawn above the popup's other UI children.
        fbFriendRankings.transform.SetAsLastSibling();
      }
      else
        bgTrans.anchoredPosition = new Vector2(0, YPosButter);

      // Once at least one boost is owned, its gold price is hidden, because selecting it won't buy
      // anything.
      if (BoostBombProductAmount > 0)
        bombBoost.HideGoldObject();

      if (BoostScoreProductAmount > 0)
        scoreBoost.HideGoldObject();

      if (HighlightProductAmount > 0)
        highlightBoost.HideGoldObject();

      // Tutorials start only on levels without butterflies that were not started from the debug
      // menu.
      if (playPUData.levelContext.butterflySeed.seed <= 0 && !playPUData.levelContext.debugMenuStart)
        StartFTUE(playPUData.level.WorldLevelIndex);

      // Without a rewarded ad, the highlight's gold object is hidden whatever the owned count.
      if (!hasAds)
        highlightBoost.HideGoldObject();
    }

    /// <summary>
    /// The else-if chain starts at most one tutorial per showing, and its order is the priority.
    /// Most branches depend on tutorials bound to this level index, while the trunk and opaque
    /// envelope branches depend on level content and whether the tutorial was already played.
    /// </summary>
    private void StartFTUE(WorldLevelIndex index)
    {
      FTUEManager ftueManager = FTUEManager.Instance;

      if (ftueManager.HasLevelBoundFTUE<FirstLvlFTUE>(index))
      {
        FirstLevelFTUEData data = new FirstLevelFTUEData
        {
          button = playButton.GetComponentInChildren<Button>(),
          ftueAnchor = goalIndicators.gameObject
        };
        // The first-level tutorial preselects the highlight and marks it as given, so OnPlay takes
        // nothing from the player's stock.
        selectedBoosts |= BoostTypes.HighlightPlayableTiles;
        ftueInducedHighlight = true;
        ftueManager.StartFTUE<FirstLvlFTUE>(data);
      }
      else if (ftueManager.HasLevelBoundFTUE<HighlightBoostFTUE>(index))
      {
        // Enabled even if ReachedBoost was false, with the count, gold and help objects hidden
        // while the tutorial points at the button.
        this.EnableHighlight();
        ftueInducedHighlight = true;
        highlightBoost.HideCountObject();
        highlightBoost.HideGoldObject();
        highlightBoost.HideHelpObject();
        HighlightBoostFTUEData data = new HighlightBoostFTUEData
        {
          boost = highlightBoost.GetComponentInChildren<Button>(),
          playButton = playButton
        };
        ftueManager.StartFTUE<HighlightBoostFTUE>(data);
      }
      else if (ftueManager.HasLevelBoundFTUE<TeddyFTUE>(index))
      {
        TeddyFTUEData data = new TeddyFTUEData
        {
          teddyGoal = goalIndicators.gameObject,
          playButton = playButton
        };
        ftueManager.StartFTUE<TeddyFTUE>(data);
      }
      else if (ftueManager.HasLevelBoundFTUE<GoldFTUE>(index))
      {
        GoldFTUEData data = new GoldFTUEData
        {
          goldGoal = goalIndicators.gameObject,
          playButton = playButton
        };
        ftueManager.StartFTUE<GoldFTUE>(data);
      }
      else if (playPUData.level.GoalDefinition.TrunksToPack > 0 && !FTUEManager.Instance.HasPlayedFTUE<TrunkFTUE>())
      {
        TrunkFTUEData data = new TrunkFTUEData
        {
          trunkGoal = goalIndicators.gameObject,
          playButton = playButton
        };
        ftueManager.StartFTUE<TrunkFTUE>(data);
      }
      else if (ftueManager.HasLevelBoundFTUE<TimeFTUE>(index))
      {
        TimeFTUEData data = new TimeFTUEData
        {
          timeGoal = goalIndicators.gameObject,
          playButton = playButton
        };
        ftueManager.StartFTUE<TimeFTUE>(data);
      }
      else if (ftueManager.HasLevelBoundFTUE<IntermatchablesFTUE>(index))
      {
        FTUEBaseData data = new FTUEBaseData();
        ftueManager.StartFTUE<IntermatchablesFTUE>(data);
      }
      else if (ftueManager.HasLevelBoundFTUE<SpecialTilesFTUE>(index))
      {
        FTUEBaseData data = new FTUEBaseData();
        ftueManager.StartFTUE<SpecialTilesFTUE>(data);
      }
      else if (ftueManager.HasLevelBoundFTUE<BombBoostFTUE>(index))
      {
        // Sets the flag before enabling, so the tutorial's taps toggle the bomb without a purchase
        // and without using one up in OnPlay.
        bombBoostFTUERunning = true;
        bombBoost.SetEnabled(true);
        bombBoost.HideCountObject();
        bombBoost.HideGoldObject();
        bombBoost.HideHelpObject();
        BombBoostFTUEData data = new BombBoostFTUEData
        {
          boost = bombBoost.GetComponentInChildren<Button>(),
          playButton = playButton.GetComponentInChildren<Button>()
        };
        ftueManager.StartFTUE<BombBoostFTUE>(data);
      }
      else if (ftueManager.HasLevelBoundFTUE<StoneFTUE>(index))
      {
        FTUEBaseData data = new FTUEBaseData();
        ftueManager.StartFTUE<StoneFTUE>(data);
      }
      else if (ftueManager.HasLevelBoundFTUE<SuperStoneFTUE>(index))
      {
        FTUEBaseData data = new FTUEBaseData();
        ftueManager.StartFTUE<SuperStoneFTUE>(data);
      }
      else if (ftueManager.HasLevelBoundFTUE<BlockFTUE>(index))
      {
        FTUEBaseData data = new FTUEBaseData();
        ftueManager.StartFTUE<BlockFTUE>(data);
      }
      else if (!FTUEManager.Instance.HasPlayedFTUE<OpaqueNormalEnvelopeFTUE>() && playPUData.level.Tiles.Any(t => t.StoneType == StoneType.OpaqueNormal))
      {
        FTUEBaseData data = new FTUEBaseData();
        ftueManager.StartFTUE<OpaqueNormalEnvelopeFTUE>(data);
      }
      else if (!FTUEManager.Instance.HasPlayedFTUE<OpaqueSuperEnvelopeFTUE>() && playPUData.level.Tiles.Any(t => t.StoneType == StoneType.OpaqueSuper))
      {
        FTUEBaseData data = new FTUEBaseData();
        ftueManager.StartFTUE<OpaqueSuperEnvelopeFTUE>(data);
      }
      else if (ftueManager.HasLevelBoundFTUE<ScoreBoostFTUE>(index))
      {
        // Works like the bomb branch, but for the score multiplier. Its data has no play button.
        scoreBoostFTUERunning = true;
        scoreBoost.SetEnabled(true);
        scoreBoost.HideCountObject();
        scoreBoost.HideGoldObject();
        scoreBoost.HideHelpObject();
        ScoreBoostFTUEData data = new ScoreBoostFTUEData
        {
          boost = scoreBoost.GetComponentInChildren<Button>()
        };
        ftueManager.StartFTUE<ScoreBoostFTUE>(data);
      }
      else if(!UserData.Progress.GetRewardedVideoFTUEPlayedSetting(RewardedVideoType.FreeHighlightBoost) && (adBehaviour as PlayPUHighlightBoost).AdAvailable && UserData.Consumables.GetBoostAmount(BoostTypes.HighlightPlayableTiles) <= 0)
      {
        FTUEManager.Instance.StartFTUE<RewardedVideoFTUE>(new RewardedVideoFTUEData{clickTarget = highlightBoost.GetComponentInChildren<Button>(), type = RewardedVideoType.FreeHighlightBoost});
      }
    }

    /// <summary>
    /// Example: if the highlight tutorial index is 15 and Progress.Max is 20, the boost shows. At
    /// Max 10 it shows only if its tutorial was played.
    /// </summary>
    private static bool ReachedBoost(BoostTypes type) => FTUEManager.Instance.GetBoostFtueIndex(type) < UserData.Progress.Max || UserData.Progress.HasPlayedBoostFTUE(type);

    /// <summary>
    /// The buy dialog is closed and the tutorial ended before the block check, so both happen even
    /// when closing is refused after OnPlay.
    /// </summary>
    public override void ClosePU(bool closeLevel)
    {
      highlightBuyDialog.OnClose();
      FTUEManager.Instance.EndFTUE();
      if (blockInput || blockPlayAndClose)
        return;
      base.ClosePU(closeLevel);
    }

    /// <summary>
    /// Tells the running tutorial that the level is being entered. The play callback runs with the
    /// level and context only after PopupManager has closed the popup.
    /// </summary>
    private void StartPlay()
    {
      // Do not remove the usage of local variables like this as the compiler will replace them with anonymous classes and the behavior will be wrong
      FTUEManager.Instance.StepCurrentFTUE<FTUEBase>(new FTUEBaseData() { gameState = FTUEGameState.EnterLevel});
      LevelContext context = playPUData.levelContext;
      context.boosts = selectedBoosts;
      PopupManager.ClosePU(false, () => playPUData.onPlay(playPUData.level, context));
    }

    /// <summary>
    /// OnClose is cleared so that closing for play doesn't run the close callback. blockInput makes
    /// repeated taps do nothing.
    /// </summary>
    public void OnPlay()
    {
      if (blockInput || blockPlayAndClose)
        return;
      OnClose = null;
      blockInput = true;
      // Adds the highlight bit when the button is selected, even if the bit wasn't set on the way
      // there.
      if(highlightBoost.IsSelected)
        selectedBoosts |= BoostTypes.HighlightPlayableTiles;

      // Example: with bomb and score selected and no tutorial running, each count drops by 1. A
      // bomb picked during the bomb tutorial costs nothing.
      if (!ftueInducedHighlight && selectedBoosts.HasFlag(BoostTypes.HighlightPlayableTiles))
        UserData.Consumables.ReduceBoostAmount(BoostTypes.HighlightPlayableTiles, 1);
      if (!bombBoostFTUERunning && selectedBoosts.HasFlag(BoostTypes.TwoAdditionalBombs))
        UserData.Consumables.ReduceBoostAmount(BoostTypes.TwoAdditionalBombs, 1);
      if (!scoreBoostFTUERunning && selectedBoosts.HasFlag(BoostTypes.ScoreMultiplier))
        UserData.Consumables.ReduceBoostAmount(BoostTypes.ScoreMultiplier, 1);

      // Resets the interstitial flag each time a level is started from here.
      AdMobIntegrationInterstitial.HasSeenInterstitial = false;
      StartPlay();
    }

    /// <summary>
    /// Shown for a tap on the disabled highlight. Which error appears depends only on network
    /// reachability.
    /// </summary>
    public void OnDisabledhighlightSelected()
    {
      if (Application.internetReachability == NetworkReachability.NotReachable)  
        PopupManager.ShowErrorPU(ErrorType.NoInternetConnection);
      else
        PopupManager.ShowErrorPU(ErrorType.NoAdAvailable);
    }

    public void OnAdForHighlightSelected()
    {
      // Starts a rewarded ad for the free highlight, with no completion callback given here.
      adBehaviour.StartAd(RewardedVideoType.FreeHighlightBoost, null);
    }

    /// <summary>
    /// Steps the tutorial before any check. A highlight given by a tutorial can only be turned on.
    /// Otherwise an unlocked boost toggles, and with none owned the buy dialog opens and a rewarded
    /// ad load is forced instead of a selection.
    /// </summary>
    public void OnHighlightBoostSelected(InterfaceSelectButton sender)
    {
      FTUEManager.Instance.StepCurrentFTUE<FTUEBase>(new FTUEBaseData() { gameState = FTUEGameState.Interaction });
      if(ftueInducedHighlight)
      {
        if (sender.IsSelected)
          return;
        // Returns early when already selected, so a tutorial-given highlight can't be switched
        // off.
        ActivateHighlight();
      }
      else if (!highlightBoost.IsLocked)
      {
        if (sender.IsSelected)
        {
          sender.Deselect();
          selectedBoosts &= ~BoostTypes.HighlightPlayableTiles;
        }
        else
        {
          if (HighlightProductAmount <= 0)
          {
            highlightBuyDialog.Toggle();
            DataFramework.Instance.RewardedIntegration.TriggerForceLoad();
          }
          else
            ActivateHighlight();
        }
      }
    }

    private void ActivateHighlight()
    {
      highlightBoost.SetSelected(true);
      selectedBoosts |= BoostTypes.HighlightPlayableTiles;
    }

    private void DeactivateHighlight()
    {
      if (highlightBoost.IsSelected)
        highlightBoost.SetSelected(false);
      highlightBoost.ShowCountObject();
      selectedBoosts &= ~BoostTypes.HighlightPlayableTiles;
    }

    /// <summary>
    /// Adds the count set by the configured boost1 product, then selects the boost, so the reward
    /// is used by the next OnPlay.
    /// </summary>
    public void FreeHighlightRewarded()
    {
      highlightBuyDialog.OnClose();
      var product = GameConfig.GameConfiguration.GetProductById(GameConfig.UI.playPopup.boost1ProductId);
      UserData.Consumables.AddBoostAmount(BoostTypes.HighlightPlayableTiles, product.goods.boostHighlight.count, false);
      ActivateHighlight();
    }

    public void FreeHighlightSkipped()
    {

    }

    /// <summary>
    /// Steps the tutorial even while input is blocked. During the bomb tutorial it only toggles.
    /// Otherwise, with none owned, it buys the boost2 product with gold and selects the boost only
    /// when the purchase leaves a positive count.
    /// </summary>
    public void OnBombBoostSelected(InterfaceSelectButton sender)
    {
      FTUEManager.Instance.StepCurrentFTUE<FTUEBase>(new FTUEBaseData() {gameState = FTUEGameState.Interaction});
      if (blockInput)
        return;
      
      if (bombBoostFTUERunning)
      {
        if (sender.IsSelected)
        {
          sender.Deselect();
          this.selectedBoosts &= ~BoostTypes.TwoAdditionalBombs;
        }
        else
          SelectBombBoost();
        return;
      }

      if (bombBoost.IsLocked)
        return;
      
      if (sender.IsSelected)
      {
        sender.Deselect();
        this.selectedBoosts &= ~BoostTypes.TwoAdditionalBombs;
      }
      else
      {
        if(BoostBombProductAmount <= 0)
        {
          var product = GameConfig.GameConfiguration.GetProductById(GameConfig.UI.playPopup.boost2ProductId);
          // Bought silently. ProcessResult runs the callback only for a Successful response.
          var result = VGHandler.BuyProduct(product, GoodAquiredTracking.Silent, false);
          ProcessResult(result, () =>
          {
            if (BoostBombProductAmount > 0)
              SelectBombBoost();
          });
        }
        else
          SelectBombBoost();
      }
    }

    public void OnScoreBoostSelected(InterfaceSelectButton sender)
    {
      // Same flow as the bomb handler, but for the score multiplier and the boost3 product.
      FTUEManager.Instance.StepCurrentFTUE<FTUEBase>(new FTUEBaseData() { gameState = FTUEGameState.Interaction });
      if (blockInput)
        return;
      if (scoreBoostFTUERunning)
      {
        if (sender.IsSelected)
        {
          sender.Deselect();
          this.selectedBoosts &= ~BoostTypes.ScoreMultiplier;
        }
        else
          SelectScoreBoost();
        return;
      }
      if (scoreBoost.IsLocked)
        return;
      if (sender.IsSelected)
      {
        sender.Deselect();
        this.selectedBoosts &= ~BoostTypes.ScoreMultiplier;
      }
      else
      {
        if(BoostScoreProductAmount <= 0)
        {
          var product = GameConfig.GameConfiguration.GetProductById(GameConfig.UI.playPopup.boost3ProductId);
          var result = VGHandler.BuyProduct(product, GoodAquiredTracking.Silent, false);
          ProcessResult(result, () =>
          {
            if (BoostScoreProductAmount > 0)
              SelectScoreBoost();
          });
        }
        else
          SelectScoreBoost();
      }
    }

    /// <summary>
    /// Responses other than Successful and InsufficentQuantity are ignored, with no message and no
    /// selection.
    /// </summary>
    private void ProcessResult(VirtualGoodsHandler.ConsumeVirtualGoodResponseType result, Action onSuccess)
    {
      switch (result)
      {
        case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful:
          onSuccess?.Invoke();
          break;
        case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity:
          // Opens the shop on top of this popup, which stays visible because hidePreviousPus is
          // false.
          PopupManager.ShowPU(PopupType.Shop, OpenFlags.None, new ShopPopupData() {hidePreviousPus = false});
          break;
      }
    }

    private void SelectBombBoost()
    {
      bombBoost.SetSelected(true);
      this.selectedBoosts |= BoostTypes.TwoAdditionalBombs;
    }

    private void SelectScoreBoost()
    {
      scoreBoost.SetSelected(true);
      this.selectedBoosts |= BoostTypes.ScoreMultiplier;
    }

    /// <summary>
    /// Checks the inspector wiring and subscribes to the consumable change events for the popup's
    /// lifetime. It sets the gold prices from the configured products and shows the initial counts.
    /// </summary>
    private void Awake()
    {
      Assert.IsTrue(collectableIndicators != null, "collectableIndicators != null");
      Assert.IsTrue(goalIndicators != null, "goalIndicators != null");
      Assert.IsTrue(levelText != null, "levelText != null");
      Assert.IsTrue(highlightBoost != null, "highlightBoost != null");
      Assert.IsTrue(bombBoost != null, "bombBoost != null");
      Assert.IsTrue(scoreBoost != null, "scoreBoost != null");
      Assert.IsTrue(playButton != null, "playButton != null");
      Assert.IsTrue(butterflies != null, "butterflies != null");
      Assert.IsTrue(bgTrans != null, "bgTrans != null");
      Assert.IsTrue(challengeWarning != null, "challengeWarning != null");
      Assert.IsTrue(butterAmountText != null, "butterAmountText != null");
      Assert.IsTrue(adBehaviour != null, "adBehaviour != null");
      // HandleSpecialLevelInformation indexes hardSprites and butterSprites with the regularImages
      // indices.
      Assert.IsTrue(regularImages.Length == hardSprites.Length, "regularImages.Length == hardSprites.Length");
      Assert.IsTrue(regularImages.Length == butterSprites.Length, "regularImages.Length == butterSprites.Length");
      Assert.IsTrue(normalFont != null, "normalFont != null");
      Assert.IsTrue(butterFont != null, "butterFont != null");
      Assert.IsTrue(hardFont != null, "hardFont != null");
      
      UserData.Consumables.BoostBombChanged += OnBombBoostProductAmountChanged;
      UserData.Consumables.BoostScoreChanged += OnScoreBoostProductAmountChanged;
      UserData.Consumables.BoostHighlightChanged += OnHighlightProductAmountChanged;
      bombBoost.SetPrice(GameConfig.GameConfiguration.GetProductById(GameConfig.UI.playPopup.boost2ProductId).price.gold);
      scoreBoost.SetPrice(GameConfig.GameConfiguration.GetProductById(GameConfig.UI.playPopup.boost3ProductId).price.gold);
      OnScoreBoostProductAmountChanged(null);
      OnBombBoostProductAmountChanged(null);
      OnHighlightProductAmountChanged(null);
      // Links the buy dialog to the highlight button it belongs to.
      highlightBuyDialog.Selectable = highlightBoost;
    }



    /// <summary>
    /// The Setting argument is ignored and the current owned count is read instead, so passing null
    /// is fine. A locked boost keeps its display.
    /// </summary>
    private void OnBombBoostProductAmountChanged(Setting setting)
    {
      if (!bombBoost.IsLocked)
        bombBoost.SetAmount(BoostBombProductAmount, BoostTypes.TwoAdditionalBombs);
    }

    private void OnScoreBoostProductAmountChanged(Setting setting)
    {
      if(!scoreBoost.IsLocked)
        scoreBoost.SetAmount(BoostScoreProductAmount, BoostTypes.ScoreMultiplier);
    }

    private void OnHighlightProductAmountChanged(Setting setting)
    {
      if (!highlightBoost.IsLocked)
        highlightBoost.SetAmount(HighlightProductAmount, BoostTypes.HighlightPlayableTiles);
    }

    /// <summary>
    /// Skipped when DataFramework no longer exists. Otherwise the handlers are removed so the
    /// events stop calling into a destroyed popup.
    /// </summary>
    private void OnDestroy()
    {
      if (DataFramework.IsNull)
        return;
      UserData.Consumables.BoostBombChanged -= OnBombBoostProductAmountChanged;
      UserData.Consumables.BoostScoreChanged -= OnScoreBoostProductAmountChanged;
      UserData.Consumables.BoostHighlightChanged -= OnHighlightProductAmountChanged;
    }

    /// <summary>
    /// OnApplicationQuit sets isQuittingApp, so on quit neither the base cleanup nor the shared
    /// ranking widget is touched.
    /// </summary>
    protected override void OnDisable()
    {
      if (!isQuittingApp)
      {
        base.OnDisable();
        fbFriendRankings.gameObject.SetActive(false);
      }
    }

    private void OnApplicationQuit()
    {
      isQuittingApp = true;
    }
  }
}
