/*
 * Holds the game's shared vocabulary: enums for tiles, popups, ads, power-ups, gifts, analytics
 * and tutorial steps, a few small serializable data structs, interfaces for UI items, pooling and
 * back-button handling, and event delegate signatures. None of these types carries behaviour of
 * its own. The [Flags] enums give their members separate bits, so several values combine with
 * bitwise OR and are tested with masks. LambdaTags and SceneNames hold string constants. Analytics
 * delegates sit in their own namespace, and world-sampling flags and a button tag enum close the
 * file.
 */
namespace Belrino.Mahjong
{
	using System.Collections.Generic;
	using UnityEngine;
	using System;
	using Firebase.Analytics;
	using UnityEngine.UI;

	public enum AdType
	{
		None,
		Interstitial,
		RewardedVideo,
	}

	public enum AdNetworkType
	{
		None,
		AdMob,
		AdColony,
	}

	public enum MusicType
	{
		Menu,
		Game,
	}

	public enum ShadowType
	{
		None,
		OnGroundWithNoTileOnLeft,
		OnGroundWithTileOnLeft,
		OnTileWithLowerTileToRight
	}

	/// <summary>
	/// Each direction takes one bit, so a tile with neighbours on its left and at the top holds
	/// Left | Top, which is 1 + 16 = 17; None (0) means no neighbour in any tracked direction.
	/// </summary>
	[Flags]
	public enum NeighbourFlags
	{
		None = 0,
		Left = 1 << 0,
		Right = 1 << 1,
		UpperLayer = 1 << 2,
		LowerLayer = 1 << 3,
		Top = 1 << 4,
		Bottom = 1 << 5,
	}

    public enum StoreTypes
	{
		None,
		AppleAppStore,
		GooglePlayStore,
		AmazonAppStore,
		Editor,
		Facebook
	}

	public enum ThirdPartyLoginTypes
	{
		None,
		Facebook,
		PlayService,
		GameCenter,
		GameCircle
	}

	public enum GoalDefinitions
	{
		Tiles,
		Teddy,
		Gold,
		Timed,
		Trunk
	}

    /// <summary>
    /// A default instance has a null sprites array and zero goal and collected counts, so sprites
    /// must be assigned before it is indexed.
    /// </summary>
    public struct TrunkViewData
    {
        public int goal;
        public Sprite[] sprites;
        public int collected;
    }

	/// <summary>
	/// All is 0, so an unset LuggageType means All rather than one colour.
	/// </summary>
	public enum LuggageType
	{
		All,
		Blue,
		Pink,
		Yellow,
	}

	public enum AskFriendState
	{
        Ask,    /* Ask Not Playing Friends for Hearts */
		Invite, /* Invite Friends on Facebook */
		Give    /* Send Friends Playing Hearts */
	}

	public delegate void FBButtonEventHandler (string requestId, string userId);

	public delegate void UnclaimedButtonEventHandler (string requestId, UnclaimedRequest request);

	public enum LeaderboardState
	{
		NoConfig,
		UnderMinLevel,
		RunningCachedScore,
		RunningNoScore,
		RunningWithScore,
		FinishedNoScore,
		FinishedWithScore,
		Refresh
	}

	public enum LevelCompletedResultState
	{
		Won,
		Lost,
		Cancelled
	}

	/// <summary>
	/// Note the lower-case h: this delegate receives a sender as well as the args, unlike
	/// FocusEventHandler in the analytics namespace, which receives only the args.
	/// </summary>
	public delegate void FocusEventhandler(object sender, FocusEventArgs e);

	public enum TransitionType
	{
		Plane,
		Bushes,
	}

	public enum GameState
	{
		Ongoing,
		Lost,
		Won
	}

	/// <summary>
	/// Several states can hold at once, e.g. Locked | BlockedByCooldown is 1 + 16 = 17; None (0)
	/// has no bits set, so single states are tested with &amp; rather than by equality with one
	/// member.
	/// </summary>
	[Flags]
	public enum PowerUpState
	{
		None = 0,
		Locked = 1,
		UsableInLevel = 2,
		Depleted = 4,
		BlockedByFTUE = 8,
		BlockedByCooldown = 16
	}

	/// <summary>
	/// Shares its name with a delegate in Belrino.Mahjong.AnalyticsDataDispatching; code that
	/// imports both namespaces must qualify the name.
	/// </summary>
	public delegate void PowerUpEventHandler(PowerUpEventArgs e);

	/* Levels of detail to request for collectible details. */
	public enum ProfileSelectionContentType
	{
		Picture = 1,
		Frame = 2,
		/// <summary>
		/// All is 3, the bitwise OR of Picture (1) and Frame (2), so a mask test for either part
		/// succeeds on All even though the enum is not marked Flags.
		/// </summary>
		All = 3
	}

	public enum AutoPopupStartCondition
	{
		DontStart,
		AfterAppStart,
		AfterWin,
		AfterFail,
		Focus
	}

	/// <summary>
	/// A default instance means DontStart with zero paused seconds, since DontStart is the first
	/// member of its enum and has the value 0.
	/// </summary>
	public struct GameStateParameters
	{
		public AutoPopupStartCondition autoPuCondition;
		public int appPausedSeconds;
	}

	public enum RewardedVideoType
	{
		FreeHighlightBoost,
		FreeHeart,
		FreeGift,
		FreeGold,
		ComebackBonus,
	}

	[Flags]
	public enum BoostTypes
	{
		None = 0,
		ScoreMultiplier = 1 << 0,
		TwoAdditionalBombs = 1 << 1,
		HighlightPlayableTiles = 1 << 2,
		/// <summary>
		/// All is 1 | 2 | 4 = 7; a new boost member is only covered by All if it is also added to
		/// this mask.
		/// </summary>
		All = ScoreMultiplier | TwoAdditionalBombs | HighlightPlayableTiles
	}

	/// <summary>
	/// Options combine freely; e.g. ClearStack | HideSpinner is 2 + 4 = 6, and None (0) requests
	/// none of them.
	/// </summary>
	[Flags]
	public enum OpenFlags
	{
		None = 0,
		KeepLevelUI = 1 << 0,
		ClearStack = 1 << 1,
		HideSpinner = 1 << 2,
		IsAutoPu = 1 << 3,
		IsUnclearable = 1 << 4,
		ShowBGRays = 1 << 5,
	}

	/// <summary>
	/// Member order fixes the stored integers, Common 0 through Epic 3, so reordering members
	/// changes the meaning of values already serialized.
	/// </summary>
	[Serializable]
	public enum CollectableQuality
	{
		Common,
		Uncommon,
		Rare,
		Epic
	}

	/// <summary>
	/// The list is null in a default instance until it is assigned or filled by deserialization.
	/// </summary>
	[Serializable]
	public struct AquireableCollectibleData
	{
		public List<int> acquirableCollectables;
	}

	[Serializable]
	public struct CollectableData
	{
		public int count;
		public int index;
	}

	public enum ProfileSelectionUnlockType
	{
		None = 0,
		WorldProgress
	}

	/// <summary>
	/// After Center (0) the values run clockwise around the edge, from UpperLeft (1) through the
	/// top, right side and bottom to LeftCenter (8).
	/// </summary>
	public enum FTUEAnchorPos
	{
		Center = 0,
		UpperLeft,
		UpperCenter,
		UpperRight,
		RightCenter,
		LowerRight,
		LowerCenter,
		LowerLeft,
		LeftCenter
	}

	public enum FTUEClickStepMode
	{
		Nowhere = 0,
		Anywhere,
		Target
	}

	public delegate void DragEventHandler(DragEventArgs e);

	public enum FTUEGameState
	{
		None = 0,
		Match,
		MisMatch,
		PowerUpUsed,
		Quit,
		LevelStart,
		EnterLevel,
		Won,
		ReleasedTeddy,
		GoldMatch,
		BombTile,
		HintTile,
		Interaction,
		Selection,
	}

	/// <summary>
	/// Values follow declaration order: Random 0, Dots1 to Dots9 are 1 to 9, Bamboo 10 to 18,
	/// Characters 19 to 27, winds 28 to 31, dragons 32 to 34, flowers 35 to 38, seasons 39 to 42,
	/// Golden 43.
	/// </summary>
	public enum FaceType
	{
		Random = 0,
		Dots1, Dots2, Dots3, Dots4, Dots5, Dots6, Dots7, Dots8, Dots9,
		Bamboo1, Bamboo2, Bamboo3, Bamboo4, Bamboo5, Bamboo6, Bamboo7, Bamboo8, Bamboo9,
		Characters1, Characters2, Characters3, Characters4, Characters5, Characters6,
		Characters7, Characters8, Characters9,
		WindsEast, WindsSouth, WindsWest, WindsNorth,
		DragonsRed, DragonsGreen, DragonsWhite,
		FlowersPlum, FlowersOrchid, FlowersChrysanthemum, FlowersBamboo,
		SeasonsSpring, SeasonsSummer, SeasonsAutumn, SeasonsWinter,
		Golden,
		/// <summary>
		/// Count is 44, one past Golden, which equals the number of members before it, Random
		/// included; inserting a face shifts every later value and Count with it.
		/// </summary>
		Count
	}

	public enum TileType
	{
		Face,
		Golden,
		Teddy,
		Special,
		Block,
		Luggage,
		Trunk
	}

	public enum StoneType
	{
		None = 0,
		Normal,
		Super,
		Friendly,
		OpaqueNormal,
		OpaqueSuper
	}

	public enum ButterflyTileState
	{
		None,
		Approaching,
		Landed
	}

	public interface ISelectable
	{
		void SetSelected(bool selected);
	}

	public interface IHashable
	{
		string[] Hashes { get; }
	}

	public interface IPoolable
	{
		void CleanUp();
	}

	public interface ITileSpriteBehaviour
	{
		void SetSortingOrder(int order);
		void SetActiveState(bool state);
	}

	public interface IBackButtonListener
	{
		GoogleBackButtonState OnGoogleBackButtonPressed();
	}

	/// <summary>
	/// Only FbID can be read back; UserName and UserPic are set-only, so implementers receive them
	/// but callers cannot query them through this interface.
	/// </summary>
	public interface IFBFriendItem
	{
		string FbID { get; set; }
		string UserName { set; }
		Sprite UserPic { set; }
	}

	/// <summary>
	/// The lower-case transform and gameObject match the properties of UnityEngine.Component, so a
	/// MonoBehaviour satisfies them with its inherited members and only has to add Sprite, IconType
	/// and Size.
	/// </summary>
	public interface IIconContainer
	{
		Transform transform { get; }
		Sprite Sprite { get; }
		GameObject gameObject { get; }
		IconType IconType { get; }
		Vector2 Size { get; }
	}

	/// <summary>
	/// None is -1, so default(LeagueClass) and an unassigned field read as Wood (0), not None.
	/// </summary>
	public enum LeagueClass
	{
		None = -1,
		Wood=0,
		Bronze = 1,
		Silver = 2,
		Gold = 3,
		Diamond= 4
	}

	/// <summary>
	/// Both type parameters must implement IEquatable, so Id and Count can be compared through
	/// typed Equals calls without boxing value types.
	/// </summary>
	public interface IMergable<IdType, CountType>
		where IdType : System.IEquatable<IdType> where CountType : System.IEquatable<CountType>
	{
		IdType Id { get; set; }
		CountType Count { get; set; }
	}

	public enum IconType
	{
		None = 0,
		PowerUpBomb,
		PowerUpHint,
		BoostHighlight,
		BoostBombs,
		BoostScore,
		UnlimitedHearts,
		PowerUpTime,
		PowerUpShuffle,
		Time,
		Gold,
		Gold10,
		Gold100,
		Gold1000,
		SpinToken,
		Jackpot,
		GoldStoreIcons,
		Souvenier
	}

	public enum ChallengeType
	{
		None = 0,
		Score,
		Stars,
		Matches,
		Teddies,
		Trunks,
		GoldTiles,
		/// <summary>
		/// GoldMatches aliases GoldTiles (both 6), so WinLevels continues at 7 and BlueStars at 8;
		/// with two names on one value, Enum.ToString cannot tell them apart and a switch cannot
		/// hold separate cases for both.
		/// </summary>
		GoldMatches = GoldTiles,
		WinLevels,
        BlueStars
	}

	public enum MapType
	{
		World,
		Level
	}

	public enum AssetBundleType
	{
		WorldData,
		World
	}

	public enum AssetBundleWorldUseType
	{
		CityMap,
		GameView
	}

	public enum UiBlocker
	{
		Main,
		Popup,
		Spinner,
		LevelMapBlockingQueue,
		TilesetPageBlockingQueue,
		Screen,
		UiBlockingCommands,
		Ftue,
		MapHighlightLayer,
		WorldMap,
		GameNotEntered
	}

	public enum GiftType
	{
		None,
		LevelWon1,
		LevelWon2,
		LevelWon3,
		LandmarkFixed,
		Facebook,
		Support,
		IAP,
		DailySpin,
		SlotMachine,
		Tournament1,
		Tournament2,
		Tournament3,
		Tournament4,
		Tournament5,
		Challange1,
		Challange2,
		Challange3,
        SimpleBox,
		BarnOfDreams,
		DailyComeback
	}

	public enum RewardedAdLaodingState
	{
		None,
		NoInternet,
		NotAvailable,
		Loading,
		Loaded
	}

	public delegate void FbFriendsEventHandler (FBFriendEventArgs e);

	public interface ILockableSpriteButton
	{
		Button Button { get; }
		bool Locked { get; set; }
	}

	/// <summary>
	/// Silent is 0, so an unassigned value reads as Silent.
	/// </summary>
	public enum GoodAquiredTracking
	{
		Silent,
		Spin,
		Landmark,
		LevelGift,
		FreeGoldAdManager,
		Inbox,
		Challenge,
		Purchase,
		Dog,
		SlotMachine,
		DailyComeback,
	}

	public interface ILevelStartLocation
	{
		void LeaveLevel(LeaveLevelType leaveType, UserProgress.ProgressStruct progress);

		void ShowPlayPU(LevelData level, LevelContext context);
	}

	public enum OfferType
	{
		Instant,
		Timed,
	}

	public enum SpecialType
	{
		None = 0,
		Bomb,
		Hint,
		Time,
		Shuffle
	}

	/// <summary>
	/// Marked Serializable so Unity can store it; a default Seed has seed 0, zero rates and sample
	/// size, and solvabilityNotGuaranteed false.
	/// </summary>
	[Serializable]
	public struct Seed
	{
		[SerializeField]
		public int seed;
		[SerializeField]
		public float winChance;
		[SerializeField]
		public float minTilesPlayedWhenLostPCT;
		[SerializeField]
		public float maxTilesPlayedWhenLostPCT;
		[SerializeField]
		public float avgTilesPlayedWhenLostPCT;
		[SerializeField]
		public int sampleSize;
		[SerializeField]
		public bool solvabilityNotGuaranteed;
	}

	/// <summary>
	/// The NotUsed entries occupy integer slots, so each named sound keeps its position, e.g.
	/// TileFalling is 5; deleting any entry before a sound renumbers it and every member after it.
	/// </summary>
	public enum SoundEffectType
	{
		NotUsed1,
		NotUsed2,
		NotUsed3,
		NotUsed4,
		NotUsed5,
		TileFalling,
		TileBlocked,
		NotUsed8,
		ButtonPop,
		LevelLost,
		TileSelected,
		TileMatchHit,
		TeddyFreed,
		ShowBanner,
		UIButton,
		SpecialHint,
		BonusScoreForTilesLeft,
		ConfettiExplosion,
		GiftFallDown,
		ScorebarIncrease,
		LevelWon,
		NotUsed22,
		NotUsed23,
		GiftOpening,
		AddCoin,
		BombEffect,
		NotUsed27,
		NotUsed28,
		NotUsed29,
		NotUsed30,
		LevelWonScoring,
		NotUsed32,
		NotUsed33,
		GetStar,
		NotUsed34,
		NotUsed35,
		NotUsed36,
		ComboCounterIncrease,
		ComboCounterFallback,
		NotUsed39,
		NotUsed40,
		BlockedTileTouched,
		GoldBought,
		SendHeart,
		AcceptHeart,
		NotUsed45,
		HeartReducing,
		HeartReduced,
		SlotsWheelStarted,
		SlotsSpinning,
		SlotsWheelStopped,
		SlotsWinSmall,
		SlotsWinBig
	}
	
	/* Constants for dedicated value dictionary keys. */
	public static class LambdaTags
	{
		/// <summary>
		/// These are const fields, so their text is copied into each caller at compile time;
		/// changing one requires rebuilding every assembly that uses it.
		/// </summary>
		public const string AutoPopups = "autoPopups";
		public const string ConfigWorlds = "worlds";
		public const string ConfigGameParameters = "gameParameters";
		public const string ConfigLocalization = "localization";
		public const string ConfigAdsConfiguration = "adsConfiguration";
		public const string ConfigExperimentConfiguration = "experimentConfiguration";
		public const string ConfigBoardConfiguration = "boardConfiguration";
		public const string ConfigLocalNotificationConfiguration = "localNotificationConfiguration";
		public const string ConfigOffersConfiguration = "offersConfiguration";
		public const string ConfigGameConfiguration = "gameConfiguration";
		public const string ConfigTileSetEventConfiguration = "tileSetEventConfiguration";

		public const string FacebookId = "facebookId";
		public const string FacebookDestinationID = "userId";
		public const string FacebookDestinationIDs = "userIds";
		public const string FacebookSourceID = "fromId";
		public const string FacebookAccessToken = "accessToken";

		public const string ThirdPartyType = "thirdPartyType";
		public const string ThirdPartyId = "thirdPartyId";
		public const string ThirdPartyToken = "thirdPartyToken";

		public const string FacebookProgressId = "fbUserId";
		public const string FacebookProgressWorld = "maxWorld";
		public const string FacebookProgressLevel = "maxLevel";
		/// <summary>
		/// Holds the same text as ConfigWorlds, so the two cannot serve as distinct keys in one
		/// dictionary.
		/// </summary>
		public const string FacebookProgressWorlds = "worlds";
		public const string StoreType = "storeType";

		public const string IsoCurrencyCode = "isoCurrencyCode";
		public const string Receipt = "receipt";
		public const string ReceiptProductID = "productID";
		public const string ReceiptTransactionID = "transactionID";
		public const string ReceiptPayload = "payload";

		public const string ErrorType = "errorType";
		public const string ErrorMessage = "errorMessage";

		public const string ConsumableTypeGold = "gold";
		public const string ConsumableTypeUnlimitedHeartMinutes = "unlimitedHeartMinutes";

		public const string GiftCode = "giftCode";
		public const string UserProfile = "profile";

		public const string ConsumeQuantityError = "insufficient Funds Error";
		public const string AccountError = "account Error";
		public const string NoInternetConnectionError = "no Internet Connection Error";

		public const string Platform = "platform";

		public const string PlatformAndroid = "Android";
		public const string PlatformIOS = "iOS";
		public const string PlatformWebGL = "WebGL";
		public const string SNSToken = "token";
		public const string SNSMessage = "pushMessage";

		public const string DeviceModel = "clientDeviceModel";
		public const string Version = "clientVersion";

		public const string ProgressLevelNumber = "progressLevelNumber";
		public const string GameLanguage = "gameLanguage";
		public const string TileSets = "tileSets";
		public const string UpdateVersionError = "update Version Error";
		public const string UserProgress = "dataObject";
		public const string Score = "score";
		public const string AbsoluteLevelIndex = "absoluteLevelIndex";
		public const string Count = "count";
        public const string ClientContext = "clientContext";

        public const string AppsFlyerConversionData = "appsFlyerConversionData";
		public const string Log = "log";
	}

	/* Constants for scene names. */
	public static class SceneNames
	{
		/// <summary>
		/// When passed to Unity's scene loading by name, each string must match a scene name in the
		/// build exactly.
		/// </summary>
		public const string TitleScene = "TitleScene";
		public const string MenuScene = "MenuScene";
		public const string MahjongScene = "MahjongScene";
	}

	/// <summary>
	/// None is 3, not 0, so default(LeaveLevelType) reads as Lose.
	/// </summary>
	public enum LeaveLevelType
	{
		Lose,
		AbortNoMoves,
		Win,
		None,
		Quit
	}

	public enum FTUEType
	{
		PowerUpBomb,
		PowerUpHint,
		PowerUpShuffle,
		SneakAPeek
	}

	public enum Screens
	{
		None,
		Loading,
		Title,
		WorldMap,
		LevelMap,
		GameBoard
	}

	/// <summary>
	/// Returned by IBackButtonListener.OnGoogleBackButtonPressed; Claimed is 0 and so is also the
	/// default value.
	/// </summary>
	public enum GoogleBackButtonState
	{
		Claimed, Dismissed
	}

	public enum DragPhase
	{
		None, Started, Ongoing, Ended
	}

	public enum DragDirection
	{
		None, Horizontal, Vertical
	}

	public enum BackButtonListener
	{
		AdmobInterstitial,
		AdmobRewarded,
		Popupmanager,
		GameController,
		LevelMap,
		WorldMap,
        TitleScreen
	}

	public enum ValidationStates
	{
		Pending,
		Valid,
		Invalid
	}

	public enum PopupType
	{
		None,
		Messages,
		StageBanner,
		Play,
		Win,
		NewHearts,
		Fail,
		Continue,
		Shop,
		RateMe,
		Settings,
		AskFriends,
		SaleResult,
		Update,
		Message,
		FBInvite,
		FBSendHearts,
		UnlimitedHeartsOffer,
		FBLikeUs,
		YesNo,
		Languages,
		SpecialOffer,
		DailySpin,
		GetMoreStars,
		Selfie,
		Challenges,
		Avatar,
		TileSets,
		SlotMachine,
		Dog,
		Peppy,
		UserProfile,
		ConnectNow,
		LeaderboardPrices,
		LeaderboardHelp,
		NoAds,
		GiftEffect,
		StampEffect,
		Frames,
		TicketEffect,
		Pause,
		MoreAds,
		Comeback,
		TournamentStart,
		TournamentEnd
	}

}

namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	using System.Collections.Generic;

	public enum AnalyticsFireMode
	{
		Instant,
		LevelCache,
		GeneralCache
	}

	/// <summary>
	/// Analytics callbacks, one per event type. The PowerUpEventHandler and FocusEventHandler here
	/// share names with delegates in Belrino.Mahjong, so the namespace decides which one is meant.
	/// </summary>
	public delegate void InitalLoadCompeletedEventHandler(InitialLoadEventArgs e);
	public delegate void LogicQueueEventHandler(LogicQueueEventArgs e);
	public delegate void UserInputEventHandler(UserInputEventArgs e);
	public delegate void ItemReceivedEventHandler(ItemReceivedEventArgs e);
	public delegate void IAPEventHandler(IAPDataEventArgs e);
	public delegate void LevelEventHandler(LevelEventArgs e);
	public delegate void NavigationEventHandler(NavigationEventArgs e);
	public delegate void PowerUpEventHandler(PowerUpEventArgs e);
	public delegate void TimeEventHandler(TimeEventArgs e);
	public delegate void FreeGoldAdEventHandler(FreeGoldAdEventArgs e);
	public delegate void ComebackEventHandler(ComebackEventArgs e);
	public delegate void TournamentStartedSeenEventHandler(TournamentEventArgs e);
	public delegate void TournamentEndedSeenEventHandler(TournamentEventArgs e);
	public delegate void FriendInviteEventHandler(FriendInviteEventArgs e);
	public delegate void GiftingEventHandler(GiftingEventArgs e);
	public delegate void ContinueEventHandler(ContinueEventArgs e);
	public delegate void FTUEStepEventHandler(FTUEStepEventArgs e);
	public delegate void OfferEventHandler(OfferEventArgs e);
	public delegate void LevelPropertiesEventHandler(LevelPropertiesEventArgs e);
	public delegate void AssetBundleEventHandler(AssetBundleEventArgs e);
	public delegate void ShareEventHandler(ShareEventArgs e);
	public delegate void LoginEventHandler(LoginEventArgs e);
	public delegate void TileSetEventHandler(TileSetEventArgs e);
	public delegate void NetworkChangedEventHandler(NetworkChangedEventArgs e);
	public delegate void ChallengeEventHandler(ChallengeEventArgs e);
	public delegate void AdEventHandler(AdEventArgs e);
	public delegate void DogEventHandler(DogEventArgs e);
	public delegate void AppsFlyerConversionDataEventHandler(AppsFlyerConversionDataEventArgs e);
	public delegate void VirtualGoodsHandler(VirtualGoodsEventArgs e);
	public delegate void BasicEventHandler(AnalyticsEventArgs e);
	public delegate void NotificationEventHandler(NotificationEventArgs e);
	public delegate void FocusEventHandler(FocusEventArgs e);
	public delegate void LogEventHandler(LogEventArgs e);
}

namespace Belrino.Mahjong.Sampling
{
	using System;

	/// <summary>
	/// No member is 0, so an unset value has no name; goals combine by bit, e.g. Level | NextWorld
	/// is 1 + 8 = 9.
	/// </summary>
	[Flags]
	public enum WorldSamplingGoals
	{
		Level = 1 << 0,
		FirstGate = 1 << 1,
		SecondGate = 1 << 2,
		NextWorld = 1 << 3
	}
}

namespace Belrino.Mahjong.Sampling
{
	using System;

	/// <summary>
	/// Only one bit is defined, so the named values are 0 (no helper) and 1.
	/// </summary>
	[Flags]
	public enum WorldSamplingHelpers
	{
		AlwaysUseContinue = 1 << 0
	}
}

namespace Belrino.UI
{
	/// <summary>
	/// Default is 0 and None is 2, so an unassigned ButtonTag reads as Default, not None.
	/// </summary>
	public enum ButtonTag
	{
		Default,
		MenuBar,
		None,
	}

}
