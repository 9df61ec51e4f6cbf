/*
 * Shows the level-won popup. UpdatePopup takes the WinPuData, passes it to the star section and
 * the gift section, and sets the header and images for a normal, hard or butterfly level. The star
 * section receives TriggerGifts as its callback, so the gift section's Begin runs only when the
 * star section invokes it. On a non-butterfly level the enabled popup borrows the shared friends
 * ranking from PopupManager. ClosePU uploads collectables and progress, leaves the level as a win
 * and then closes the base popup.
 */
using System;

using I2.Loc;

using TMPro;

using Belrino.Extension;
using Belrino.Mahjong.AnalyticsDataDispatching;

using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Random = UnityEngine.Random;


namespace Belrino.Mahjong
{
	public class PopupWinCeremony : PopupBase
	{
		[SerializeField]
		WinPuStarSection starSection;
		[SerializeField]
		WinPUGiftSection giftSection;
		[SerializeField]
		Image[] regularImages;
		[SerializeField]
		Sprite[] hardSprites;
		[SerializeField]
		Sprite[] butterSprites;
		[SerializeField]
		TMP_Text headerText;
		[SerializeField]
		Material normalFont;
		[SerializeField]
		Material hardFont;
		[SerializeField]
		Material butterFont;
		[SerializeField]
		GameObject butterGo;
		[SerializeField]
		TMP_Text butterAmountText;

		Sprite[] regularSprites;
		WinPuData winPUData;

		FBFriendsRanking fbFriendRankings{ get { return PopupManager.Instance.FBFriendsRanking; } }
		// State Management & Common Methods
		protected override void UpdatePopup(PopupDataBase newData)
		{
			// UpdatePopup must run before the popup is enabled, because OnEnable reads winPUData.
			Assert.IsTrue(newData is WinPuData, "data is WinPuData");
			winPUData = (WinPuData)newData;

			OnClose = winPUData.onClose;

			// if we win a level 17, try to refresh promotions in case we missed it so we can show it in the shop straight away
			if (winPUData.level.AbsoluteLevelNumber == 16) {
				DataFramework.Instance.GameConfig.ConfigLoader.TryToGetConfiguration();
			}

			// The star section gets TriggerGifts as its callback, so gifts appear only after it
			// calls back. The gift section is fixed at three gifts, tracked as LevelGift.
			starSection.InjectData(winPUData, TriggerGifts);
			giftSection.InjectData(
				new WinPUGiftSection.GiftsData
				{
					winPUData = winPUData,
					giftCount = 3,
					trackingType = GoodAquiredTracking.LevelGift
				}, this, canvas);

			HandleSpecialLevelInformation();
		}

		void HandleSpecialLevelInformation()
		{
			// The original sprites are cached only on first use, so a later normal level can
			// restore them after a hard or butterfly level has swapped them. hardSprites and
			// butterSprites need at least as many entries as regularImages.
			if (regularSprites.IsNullOrEmpty()) {
				regularSprites = new Sprite[regularImages.Length];
				for (int i = 0; i < regularImages.Length; ++i) {
					regularSprites[i] = regularImages[i].sprite;
				}
			}

			if (winPUData.levelResult.butterflyMode) {
				headerText.fontSharedMaterial = butterFont;
				for (int i = 0; i < regularImages.Length; ++i) {
					regularImages[i].sprite = butterSprites[i];
				}

				butterGo.SetActive(true);
				butterAmountText.text = string.Format(ScriptLocalization.Get("pu_win_butterAmount"),
					winPUData.levelResult.butterFlyCount);
			} else {
				butterGo.SetActive(false);

				headerText.fontSharedMaterial = winPUData.level.IsHard ? hardFont : normalFont;
				for (int i = 0; i < regularImages.Length; ++i) {
					regularImages[i].sprite = winPUData.level.IsHard ? hardSprites[i] : regularSprites[i];
				}
			}
		}

		void OnEnable()
		{
			if (!winPUData.levelResult.butterflyMode) {
				// The shared ranking is reparented without keeping its world position. It is made
				// the first sibling so it draws behind the popup's other children.
				fbFriendRankings.transform.SetParent(transform, false);
				fbFriendRankings.gameObject.SetActive(true);
				fbFriendRankings.transform.SetAsFirstSibling();

				WorldLevelIndex wlIndex = new WorldLevelIndex (UserData.NonPersistent.WorldIndex, UserData.NonPersistent.LevelIndex);
				fbFriendRankings.Init (wlIndex, winPUData.levelResult);
			}
		}

		void TriggerGifts()
		{
			giftSection.Begin();
		}

		public void OnButtonClicked()
		{
			giftSection.Clean();
			ClosePU();
		}

		public override void ClosePU(bool closeLevel = false)
		{
			giftSection.RemoveGiftGlows();
			giftSection.SyncCollectables(winPUData.level.WorldLevelIndex.worldIndex);

			if (winPUData.progress.HasLevelProgress) {
				UserData.UploadProgressSpecific(
					winPUData.level.WorldLevelIndex.worldIndex,
					winPUData.level.WorldLevelIndex.levelIndex);
			}

			StopAllCoroutines();

			winPUData.levelStarter.LeaveLevel(LeaveLevelType.Win, winPUData.progress);

			base.ClosePU(closeLevel);
		}

	}
}
