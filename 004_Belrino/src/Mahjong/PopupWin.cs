/*
 * Win popup for a finished level: UpdatePopup stores the WinPuData, and OnEnable uses it to run
 * the score bar, the friend rankings, the win sound and butterfly counting, which can award a tile
 * set. ClosePU either leaves the level or opens the gift popup. OnDisable clears the data and the
 * spin coin visuals, so new data must arrive through UpdatePopup before each enable.
 */
namespace Belrino.Mahjong
{
	using Common.UI;
	using Extension;
	using GameConfiguration;
	using UnityEngine;
	using UnityEngine.Assertions;
	using UnityEngine.UI;
	using Window;

	[RequireComponent (typeof (Animator))]
	public class PopupWin : PopupBase
	{
		#region PU References

		public delegate void AnimationCompletedEventHandler ();

		#endregion

		#region UI

		[SerializeField, UsedImplicitly]
		private ScoreBar scoreBar;


		[SerializeField, UsedImplicitly]
		private GameObject continueButtonGO;

		[SerializeField, UsedImplicitly]
		private GameObject spinCoinGo;

		[SerializeField, UsedImplicitly]
		private Text spinCoinAddAmount;

		#endregion

		/// <summary>
		/// Set by UpdatePopup and set to null by OnDisable; OnEnable and ClosePU use it without a
		/// null check.
		/// </summary>
		private WinPuData winPUData;

		/// <summary>
		/// Passed to the score bar as the fill time; the continue button can appear only after this
		/// fill finishes.
		/// </summary>
		[Tooltip ("Duration in seconds of the bar fill animation.")]
		[SerializeField]
		private float barFillDuration = 2.5f;

		#region Properties

		private static AudioController Audio
		{
			get { return AudioController.Instance; }
		}

		private static AdMobIntegration Admob
		{
			get { return DataFramework.Instance.AdMobRewarded; }
		}

		private static UIContextManager UIContext
		{
			get { return DataFramework.Instance.UiContextManager; }
		}

		private static VirtualGoodsHandler VGHandler
		{
			get { return DataFramework.Instance.VirtualGoodsHandler; }
		}

		private FBFriendsRanking fbFriendRankings
		{
			get { return this.popupManager.FBFriendsRanking; }
		}

		#endregion

		//--------------------------------------------------------

		protected override void UpdatePopup (PopupDataBase newData)
		{
			Assert.IsTrue (newData is WinPuData, "data is WinPuData");
			// The assert only reports a wrong type; the cast itself throws if newData is some
			// other popup data.
			this.winPUData = (WinPuData) newData;
			this.OnClose = this.winPUData.onClose;
			// The coin is visible only for a positive count, though the text is always written,
			// e.g. a count of 3 gives "+3".
			this.spinCoinGo.SetActive (this.winPUData.levelResult.butterFlyCount > 0);
			this.spinCoinAddAmount.text = "+" + this.winPUData.levelResult.butterFlyCount;

			if (this.winPUData.level.AbsoluteLevelNumber == 16)
			{
				GameConfig.ConfigLoader.TryToGetConfiguration (null);
			}
		}

		private void SpinCoinAnimation ()
		{
		}

		private void OnEnable ()
		{
			// Earning a new star hides the continue button until the score bar fill finishes;
			// otherwise it is shown at once.
			var showFriendRankings = !this.winPUData.levelResult.isNewStar;
			this.continueButtonGO.SetActive (showFriendRankings);

			this.scoreBar.Reset (); // reset to initial state right after OnEnable()
			// Outside butterfly mode, the shared rankings object is moved under this popup each
			// time and set up for the current world and level.
			if (!this.winPUData.levelResult.butterflyMode)
			{
				this.fbFriendRankings.transform.SetParent (this.transform, false);
				this.fbFriendRankings.gameObject.SetActive (true);
				this.fbFriendRankings.transform.SetAsFirstSibling (); // to avoid overlapping of other children
				var levelWorldIndex = new WorldLevelIndex (UserData.NonPersistent.WorldIndex, UserData.NonPersistent.LevelIndex);
				this.fbFriendRankings.Init (levelWorldIndex, this.winPUData.levelResult);
			}

			var audioClip = SoundEffectType.LevelWonScoring;

			Audio.PlayAudio (audioClip);

			if (this.winPUData.levelResult.butterFlyCount > 0)
			{
				// Adds this win's butterflies to the stored total and compares the total with the
				// configured amount. With a threshold of 10, a total of 8 plus 3 more reaches 11,
				// so the configured tile set is granted silently through a product built on the
				// spot.
				UserData.Progress.TileSetEvent.ButterflyCount += this.winPUData.levelResult.butterFlyCount;
				if (UserData.Progress.TileSetEvent.ButterflyCount >= GameConfig.TileSetEventConfiguration.EventWrapper.butterflyAmount)
				{
					var goods = new Product.Goods
					{
						tileSetIds = {GameConfig.TileSetEventConfiguration.EventWrapper.tileSetID},
					};

					var product = new Product
					{
						id = "tileSetCollected_id:" + GameConfig.TileSetEventConfiguration.EventWrapper.tileSetID,
						goods = goods,
					};

					VGHandler.BuyProduct (product, GoodAquiredTracking.Silent);
					Analytics.FireTileSetClaimed (Analytics.GenerateTileSetData (0));
				}

				// The tile set data is uploaded after every win that gains butterflies, whether or
				// not the threshold was reached.
				UserData.UploadTileSetsSpecific ();
				this.SpinCoinAnimation ();
			}

			// The callback makes the continue button visible once the bar has filled.
			this.scoreBar.SetProgress (winPUData.levelResult.score, winPUData.levelResult.starScores, winPUData.levelResult.starCount, barFillDuration,
			                           () => { this.continueButtonGO.SetActive (true); });
		}

		public override void ClosePU (bool closeLevel)
		{
			// Base closing runs first. Butterfly mode then leaves the level as a win, while other
			// modes go on to the gift popup with three pink gifts, clearing the popup stack.
			base.ClosePU (closeLevel);
			if (this.winPUData.levelResult.butterflyMode)
			{
				this.winPUData.levelStarter.LeaveLevel (LeaveLevelType.Win, winPUData.progress);
			}
			else
			{
				var giftPuData = new GiftPuData
				{
					winPUData = this.winPUData,
					giftCount = 3,
					color = GiftColor.Pink,
					trackingType = GoodAquiredTracking.LevelGift
				};
				this.popupManager.ShowPU (PopupType.Gift, OpenFlags.KeepLevelUI | OpenFlags.ClearStack | OpenFlags.ShowBGRays, giftPuData);
			}
		}

		protected override void OnDisable ()
		{
			// Stopping coroutines can stop a scale animation partway, so both spin coin objects
			// are set back to unit scale and hidden for the next showing.
			StopAllCoroutines ();
			this.spinCoinAddAmount.transform.localScale = Vector3.one;
			this.spinCoinGo.transform.localScale = Vector3.one;
			this.spinCoinGo.SetActive (false);
			this.winPUData = null;
			base.OnDisable ();
		}

		private void Awake ()
		{
			Assert.IsTrue (this.continueButtonGO != null, "continueButtonGO != null");
			Assert.IsTrue (this.scoreBar != null, "scoreBar != null");
			Assert.IsTrue (this.fbFriendRankings != null, "fbFriendRankings != null");
			Assert.IsTrue (this.spinCoinGo != null, "spinCoinGo != null");
			Assert.IsTrue (this.spinCoinAddAmount != null, "SpinCoinAddAmount != null");
		}
	}
}
