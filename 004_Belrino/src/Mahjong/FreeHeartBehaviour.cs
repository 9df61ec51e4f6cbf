/*
 * Controls the free-heart video button. The button is watchable when the config allows free
 * hearts, the configured product grants hearts, the cooldown is over, hearts are not full and
 * unlimited hearts are off. ForceContentUpdate checks all of these, while Update only polls the
 * countdown and then rechecks the rest. The watchable state together with ad readiness drives the
 * button and lock state. Pressing the button starts the ad through the injected loader or reports
 * the cooldown. OnFreeHeartShown grants the product and restarts the cooldown.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using static Belrino.Mahjong.GameConfiguration;

namespace Belrino.Mahjong
{
	/// <summary>
	/// User interface to handle the reward of free hearts via video ad.
	///
	/// Interface:
	/// Handled automatically and used by the hints pop up.
	/// </summary>
	public class FreeHeartBehaviour : MonoBehaviour
	{
		private const string FreeHeartCooldownLocTag = "pu_newHearts_cooldown";
		private const string FreeHeartAvailableLocTag = "pu_newHearts_available";

		#region Properties
		protected static UserDataBehaviour UserData => DataFramework.Instance.UserData;
		protected static GameConfigBehaviour GameConfig => DataFramework.Instance.GameConfig;

		private static VirtualGoodsHandler VGHandler
			=> DataFramework.Instance.VirtualGoodsHandler;
		#endregion

		#region Members

		[SerializeField] private RewardedAdLoadingBehaviour adBehaviour;

		[SerializeField] private Button button;

		[SerializeField] private Text descriptionText;

		private PopupManager popupManager;

		private PopUpNewHearts popupNewHearts;
		private RectTransform rectTransform;

		private bool adReady;

		private ILockableSpriteButton lockButton;

		private string timerUnformatedString;

		public Action<string> ShowNoAdAction { get; set; }
		#endregion

		#region API

		/// <summary>
		/// Recomputes the state right away so the lock button reflects current data.
		/// </summary>
		public void Inject(RewardedAdLoadingBehaviour adLoader, ILockableSpriteButton lockButton)
		{
			this.adBehaviour = adLoader;
			this.lockButton  = lockButton;

			ForceContentUpdate();
		}

		/// <summary>
		/// Records ad readiness. The button is unlocked only when a video is both watchable and
		/// ready.
		/// </summary>
		private void LockAction(bool adReady)
		{
			this.adReady = adReady;
			lockButton.Locked = !CurrentlyWatchable || !adReady;
		}

		public bool IsActive => gameObject.activeSelf;

		public RectTransform RectTransform
		{
			get
			{
				if (rectTransform == null)
				{
					rectTransform = transform as RectTransform;
				}
				return rectTransform;
			}
		}

		public bool CurrentlyWatchable { get; set; }

		public void ForceContentUpdate()
		{
			bool productAvailable = GameConfig.AdsConfiguration.IsFreeHeartAllowed && IsProductAvailable();
			if (productAvailable && descriptionText != null)
			{
				// Shows the product's heart count as "+N", e.g. "+1".
				descriptionText.text = "+" + GetProduct().goods.heart.count;
			}
			Boolean goodForUpdate = productAvailable
			                        && UserData.Consumables.FreeHeartCooldownLeft <= 0
			                        && !UserData.Consumables.HasMaxHearts()
			                        && !UserData.Consumables.UnlimitedHeartsActive;
			UpdateWatchableState(goodForUpdate);
		}

		public void OnFreeHeartButtonPressed()
		{
			// The message is formatted with the full configured cooldown in seconds, not the time
			// remaining.
			if (!CurrentlyWatchable)
			{
				var free = ScriptLocalization.Get("pu_error_noHeartAdAvailable");
 				var message = string.Format(free, (float)GameConfig.UI.newHeartsPopup.freeHeartCooldownDuration
					.GetTimeSpan().TotalSeconds);
				if (ShowNoAdAction != null)
				{
					ShowNoAdAction(message);
				}
				else
				{
					PopupManager.Instance.ShowPU(PopupType.Message, OpenFlags.None, new MessageData()
					{
						messageType = PopupMessageType.Error,
						uniqueMessage = message
					});
				}
			}
			else
			{
				// ShowNoAdAction is passed on so the loader can report failures the same way as
				// the cooldown message.
				adBehaviour.StartAd(RewardedVideoType.FreeHeart, ShowNoAdAction);
			}
		}

		public void SetAnchoredPosition(Vector2 value)
		{
			RectTransform.anchoredPosition = value;
		}
		#endregion

		#region MONOBEHAVIOUR

		/// <summary>
		/// Uses the cached adReady rather than querying the loader. The timer template is reloaded
		/// on every enable.
		/// </summary>
		private void OnEnable()
		{
			if (adBehaviour != null)
			{
				if (CurrentlyWatchable)
				{
					lockButton.Locked = !adReady;
				}
				else
				{
					lockButton.Locked = true;
				}
			}

			timerUnformatedString = ScriptLocalization.Get(FreeHeartCooldownLocTag);
		}

		/// <summary>
		/// Polling happens only while unwatchable. Once the cooldown hits zero, the remaining
		/// conditions are rechecked; the cooldown itself has already been checked.
		/// </summary>
		private void Update()
		{
			if (!CurrentlyWatchable)
			{
				UpdateTimerText();
				if (UserData.Consumables.FreeHeartCooldownLeft <= 0)
				{
					UpdateWatchableState(GameConfig.AdsConfiguration.IsFreeHeartAllowed && IsProductAvailable()
					                     && !UserData.Consumables.HasMaxHearts()
					                     && !UserData.Consumables.UnlimitedHeartsActive);
				}
			}
		}
		#endregion

		#region PRIVATE METHODS
		/// <summary>
		/// Buys first and then sets the cooldown, so that ForceContentUpdate sees the new cooldown
		/// and makes the button unwatchable.
		/// </summary>
		private void OnFreeHeartShown(EventArgs e)
		{
			VGHandler.BuyProduct(GetProduct(), GoodAquiredTracking.Silent, false);
			UserData.Consumables.SetFreeHeartCooldownSeconds(
				(float)GameConfig.UI.newHeartsPopup.freeHeartCooldownDuration.GetTimeSpan().TotalSeconds);
			ForceContentUpdate();
		}

		private void OnDisabledVideoButtonClicked()
		{
			// Chooses between the no-connection and no-ad errors based on reachability.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				popupManager.ShowErrorPU(ErrorType.NoInternetConnection);
			}
			else
			{
				popupManager.ShowErrorPU(ErrorType.NoAdAvailable);
			}
		}

		private void UpdateWatchableState(bool watchable)
		{
			CurrentlyWatchable = watchable;

			if (button != null)
			{
				button.interactable = CurrentlyWatchable;
			}

			if (adBehaviour != null)
			{
				// The text only switches to the available message here. While unwatchable, Update
				// overwrites it with the timer.
				if (CurrentlyWatchable && descriptionText != null)
				{
					descriptionText.text = ScriptLocalization.Get(FreeHeartAvailableLocTag);
				}

				// Here the button stays unlocked only if both conditions hold, matching the check
				// in LockAction.
				lockButton.Locked = !CurrentlyWatchable || !adReady;
			}
		}

		/// <summary>
		/// This is the non-asserting check. GetProduct below asserts the same two conditions.
		/// </summary>
		private static Boolean IsProductAvailable()
		{
			var free = GameConfig.UI.newHeartsPopup.freeHeartProductId;
			var product = GameConfig.GameConfiguration.GetProductById(free);
			return product != null && product.goods.heart.count > 0;
		}

		private static Product GetProduct()
		{
			var free = GameConfig.UI.newHeartsPopup.freeHeartProductId;
			var product = GameConfig.GameConfiguration.GetProductById(free);
			Assert.IsTrue(product != null, "product != null");
			Assert.IsTrue(product.goods.heart.count > 0, "product.goods.heart.count > 0");
			return product;
		}

		/// <summary>
		/// Updates the timer text.
		/// </summary>
		private void UpdateTimerText()
		{
			float time         = UserData.Consumables.FreeHeartCooldownLeft;
			// For example, 3725 s gives 1 h, 2 min and 5 s, shown as "01:02:05". Under an hour the
			// hours part is omitted, giving "MM:SS".
			int hours          = (int)(time / 3600);
			int minutes        = (int)(time / 60 % 60);
			int seconds        = (int)time % 60;
			string formatHours = hours > 0 ? hours.ToString("00") + ":" : String.Empty;

			if (descriptionText!=null)
			{
				descriptionText.text = String.Format(timerUnformatedString, formatHours + minutes.ToString("00") + ":" +
					seconds.ToString("00"));
			}
		}
		#endregion
	}
}
