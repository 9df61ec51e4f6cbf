using I2.Loc;
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Pop up that is shown when the player doesn't have anymore hearts.
	///
	/// The player can choose between receiving free hearts via video or refilling
	/// the heart inventory via real or virtual currency.
	///
	/// 
	/// </summary>
	public class PopUpNewHearts : PopupBase
	{
		private static VirtualGoodsHandler VGHandler => DataFramework.Instance.VirtualGoodsHandler;

		#region Members

		[SerializeField] private TMP_Text refillTime;
		[SerializeField] private TMP_Text refillCost;
		[SerializeField] private HeartItemManager heartItemManager;

		private HeartsPuData data;
		#endregion

		#region API

		/// <summary>
		/// Gets called by the popup manager whenever a new data object has to be displayed.
		/// </summary>
		/// <param name="newData">New pop up data.</param>
		protected override void UpdatePopup(PopupDataBase newData)
		{
			// The rewarded ad starts loading as soon as the popup gets data, so the free-heart
			// video is more likely to be ready when the player taps it.
			DataFramework.Instance.RewardedIntegration.TriggerForceLoad();

			Assert.IsTrue(newData is HeartsPuData, "data is HeartsData");

			data    = (HeartsPuData)newData;
			OnClose = data.onClose;
			heartItemManager.CreateHeartPackages(OpenShop, null, true);
			refillCost.text = HeartItemManager.GetHeartRefillProduct().price.gold.ToString();

			// Without any rewarded ad ID there is no video option, so the packages are centered
			// horizontally.
			if (!GameConfig.AdsConfiguration.HasAnyRewardedAdId())
			{
				(heartItemManager.transform as RectTransform).anchoredPosition =
					new Vector2(0, (heartItemManager.transform as RectTransform).anchoredPosition.y);
			}
		}

		/// <summary>
		/// Closes the popup.
		/// </summary>
		public void Close()
		{
			// Closing this popup always leaves the level as aborted for lack of moves. No other
			// exit is offered here.
			Action leaveAction = () => data.levelStarter.LeaveLevel(LeaveLevelType.AbortNoMoves, new UserProgress.ProgressStruct());
			PopupManager.ClosePU(leaveAction);
		}

		/// <summary>
		/// The player can refill all hearts with game currency, if there is
		/// enough.
		///
		/// Should the game currency be not enough, the shop gets opened.
		/// </summary>
		public void OnRefill()
		{
			if (UserData.Consumables.HasMaxHearts())
			{
				string message = ScriptLocalization.Get("pu_error_heartsFull");
				PopupManager.ShowPU(PopupType.Message, OpenFlags.None, new MessageData()
				{
					messageType = PopupMessageType.Error,
					uniqueMessage = message
				});
			}
			else
			{
				var response = VGHandler.BuyProduct(HeartItemManager.GetHeartRefillProduct(),
					GoodAquiredTracking.Silent, false);

				// Any other response leaves the hearts and the shop untouched.
				if (response == VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful)
				{
					UserData.Consumables.RefillHearts();
				}
				else if (response == VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity)
				{
					OpenShop();
				}
			}
		}

		public void OpenShop()
		{
			PopupManager.ShowPU(PopupType.Shop, OpenFlags.None, new ShopPopupData());
		}
		#endregion

		#region MONOBEHAVIOUR

		private void Awake()
		{

		}

		private void Update()
		{
			// Runs every frame. As soon as a heart becomes available, from the timer or a
			// purchase, the popup stack is cleared and the play popup replaces this one.
			if (interactable && UserData.Consumables.Hearts > 0)
			{
				PopupManager.ShowPU(PopupType.Play, OpenFlags.ClearStack, data.playPuData);
			}

			refillTime.text = GetRefillingTime();
		}

		private void OnEnable()
		{
			spriteGroup.UpdateList();
			PopupManager.UpdateLayers();

			StartCoroutine(DelayedFTUETrigger());
		}

		IEnumerator DelayedFTUETrigger()
		{
			// Waits one frame so the popup and its ad button finish enabling before the tutorial
			// targets the button.
			yield return null;

			if (!UserData.Progress.GetRewardedVideoFTUEPlayedSetting(RewardedVideoType.FreeHeart) && GameConfig.AdsConfiguration.HasAnyRewardedAdId()
			    && !heartItemManager.AdBehaviour.Locked)
			{
				FTUEManager.Instance.StartFTUE<RewardedVideoFTUE>(new RewardedVideoFTUEData
				{
					clickTarget = heartItemManager.AdBehaviour.lockButton.Button,
					type = RewardedVideoType.FreeHeart,
				});
			}
		}

		protected override void OnDisable()
		{
			heartItemManager.Clear();
			base.OnDisable();
		}

		/// <summary>
		/// Gets the time of the refilling timer in minutes and seconds.
		/// </summary>
		/// <returns>The refilling time.</returns>
		private static string GetRefillingTime()
		{
			// Negative remaining time shows as 00:00. Minutes are not capped, so 3725 seconds
			// shows as 62:05.
			float timeInSeconds = UserData.Consumables.NextHeartInSeconds;
			timeInSeconds       = Math.Max(timeInSeconds, 0);
			string minutes      = ((Math.Floor(timeInSeconds / 60f))).ToString("00");
			string seconds      = (timeInSeconds % 60).ToString("00");
			return minutes + ":" + seconds;
		}
		#endregion
	}
}
