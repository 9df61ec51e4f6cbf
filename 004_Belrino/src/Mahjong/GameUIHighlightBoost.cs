/*
 * Drives the highlight-playable-tiles boost button. A click spends one owned unit through
 * SetSelected if any remain, and otherwise toggles the buy dialog. The dialog can start a rewarded
 * video, which freezes game time until the video is shown or skipped. A shown video grants the
 * configured product's count and spends one unit at once. OnEnable subscribes to boost amount
 * changes and OnDisable removes the handler, while ad loading states switch which of three
 * indicators is visible.
 */
using UnityEngine;
using UnityEngine.Assertions;
using Opencoding.Commandline;
using UnityEngine.UI;
using TMPro;

namespace Belrino.Mahjong
{
	public class GameUIHighlightBoost : RewardedAdLoadingBehaviour, ISelectable
	{
		#region Members 
		[SerializeField]
		private GameController controller;

		[SerializeField]
		private HighlightBuyDialog buyDialog; 

		[SerializeField]
		protected TMP_Text amountText;

		[SerializeField]
		private GameObject circleGO;

		[SerializeField]
		protected GameObject buyGoldBarGO;

		[SerializeField]
		protected GameObject amountGO;

		[SerializeField]
		private GameObject adLoadingSpinner;

		[SerializeField]
		private GameObject adLoadedIndicator;

		[SerializeField]
		private GameObject adNotReachableIndicator;

		[SerializeField]
		private GameObject unusableIcon;

		/// <summary>
		/// Last loading state handled, so a repeated notification of the same state leaves the
		/// indicators as they are.
		/// </summary>
		private RewardedAdLaodingState lastState;
		#endregion

		#region Properties
		private static RewardedIntegration RewardedIntegration { get { return DataFramework.Instance.RewardedIntegration; } }
		private static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
		private static int HighlightProductAmount	{ get { return UserData.Consumables.GetBoostAmount(BoostTypes.HighlightPlayableTiles); } }
		#endregion  
		#region Overrides
		protected override void HandleLoadingChange(RewardedAdLaodingState state)
		{
			if (lastState == state) { return; }

			this.lastState = state;
			switch (state)
			{
				// No internet and an unavailable ad both show only the not-reachable indicator.
				case RewardedAdLaodingState.NoInternet:
				case RewardedAdLaodingState.NotAvailable:
					this.adLoadingSpinner.SetActive(false);
					this.adLoadedIndicator.SetActive(false);
					this.adNotReachableIndicator.SetActive(true);
					break;

				case RewardedAdLaodingState.Loading:
					this.adLoadingSpinner.SetActive(true);
					this.adLoadedIndicator.SetActive(false);
					this.adNotReachableIndicator.SetActive(false);
					break;

				case RewardedAdLaodingState.Loaded:
					this.adLoadingSpinner.SetActive(false);
					this.adLoadedIndicator.SetActive(true);
					this.adNotReachableIndicator.SetActive(false);
					break;
			}
		}
		#endregion
		#region Methods

		public void SetAmount(int amount, BoostTypes type )
		{
			Assert.IsTrue(amount >= 0, "amount >= 0");

			// With amount 0 the buy icon shows and the counter hides, and any positive amount
			// reverses that.
			if(buyGoldBarGO != null)
				buyGoldBarGO.SetActive(amount <= 0);

			if (amountGO != null)
				amountGO.SetActive(amount > 0);

			var cap = DataFramework.Instance.GameConfig.GetAmountCapForBoost(type);
			// Example: a cap of 3 with amount 2 shows "2/3", while a cap of 0 or less shows just
			// "2".
			amountText.text = cap > 0 ? amount + "/" + cap : amount.ToString();
		}

		private void Awake()
		{
			Assert.IsTrue(controller != null, "controller != null");
			Assert.IsTrue(buyDialog != null, "buyDialog != null");

			// Registers this button as the dialog's selectable.
			buyDialog.Selectable = this;
		}

		/// <summary>
		/// Ignores the setting argument and re-reads the amount, which lets OnEnable call it with
		/// null.
		/// </summary>
		void OnHighlightProductAmountChanged(Setting setting)
		{
			this.amountGO.SetActive(HighlightProductAmount > 0);
			this.buyGoldBarGO.SetActive(HighlightProductAmount <= 0);
			this.SetAmount(HighlightProductAmount, BoostTypes.HighlightPlayableTiles);
		}

		protected override void RewardedVideoSkipped()
		{
			controller.UnfreezeTime();
		}
		
		protected override void RewardedVideoShown()
		{
			controller.UnfreezeTime();
			var config = DataFramework.Instance.GameConfig; 
			var product = config.GameConfiguration.GetProductById(config.UI.playPopup.boost1ProductId);
			// Adds the boost count of the configured boost1 product, and SetSelected(true) then
			// spends one of those units immediately.
			DataFramework.Instance.UserData.Consumables.AddBoostAmount(BoostTypes.HighlightPlayableTiles, product.goods.boostHighlight.count, false);
			this.SetSelected(true);
		}
		#endregion
		#region Public Methods

		public void SetSelected(bool selected)
		{
			// Only true has an effect: it spends one unit, disables the button, adds the highlight
			// through the controller and closes the dialog.
			if (selected)
			{
				DataFramework.Instance.UserData.Consumables.ReduceBoostAmount(BoostTypes.HighlightPlayableTiles, 1);
				this.SetEnabled(false);
				controller.AddHighlightBoost();
				buyDialog.OnClose();
			}
		}

		/// <summary>
		/// Set in OnEnable from whether any rewarded ad id is configured. The buy icon shows only
		/// with no stock, an enabled button and ads enabled.
		/// </summary>
		private bool adEnabled;
		public void SetEnabled(bool enable)
		{
			this.unusableIcon.SetActive(!enable);
			this.buyGoldBarGO.SetActive(HighlightProductAmount <= 0 && enable && adEnabled);
		}


		protected override void OnDisable()
		{
			// Skips unsubscribing when DataFramework.IsNull reports the framework gone.
			if (!DataFramework.IsNull)
			{
				UserData.Consumables.BoostHighlightChanged -= OnHighlightProductAmountChanged;
			}
			base.OnDisable();
		}

		protected override void OnEnable()
		{
			// Removing the handler first keeps exactly one subscription even if it is already
			// attached.
			UserData.Consumables.BoostHighlightChanged -= OnHighlightProductAmountChanged;
			UserData.Consumables.BoostHighlightChanged += OnHighlightProductAmountChanged;
			OnHighlightProductAmountChanged(null);

			this.adEnabled = DataFramework.Instance.GameConfig.AdsConfiguration.HasAnyRewardedAdId();
			buyDialog.SetActiveAdMode(this.adEnabled);
			// Without rewarded ads the buy icon stays hidden, overriding the refresh above.
			if (!this.adEnabled)
			{
				buyGoldBarGO.SetActive(false);
			}

			base.OnEnable();
		}

		public void OnClicked()
		{
			// An active unusable icon marks a button disabled by SetEnabled(false), so the click
			// is ignored.
			if (unusableIcon.activeSelf)
				return;

			if (HighlightProductAmount > 0)
			{
				SetSelected(true);
			}
			else
			{
				buyDialog.Toggle();
			}
		}

		public void OnVideoHighlightPressed()
		{
			// Time is frozen only when StartAd reports that the ad started.
			if (StartAd(RewardedVideoType.FreeHighlightBoost, null))
			{
				controller.FreezeTime();
				buyDialog.OnClose();
			}
		}
		#endregion
	}
}
