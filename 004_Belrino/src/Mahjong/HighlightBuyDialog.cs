/*
 * A toggleable dialog that sells one configured product for gold and marks the attached selectable
 * when the purchase succeeds. Awake looks up the product from the play popup's boost product id
 * and shows its gold price. OnPayHighlightPressed buys the product silently, and ProcessResult
 * closes the dialog on success or opens the shop on insufficient quantity. IsShowing mirrors the
 * object's active state through Toggle and OnClose.
 */
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class HighlightBuyDialog : MonoBehaviour
	{
		[SerializeField]
		private TMP_Text price;

		[SerializeField]
		private Button adButton;

		private GameConfiguration.Product product;

		[SerializeField]
		private Vector2 baseSize;

		private static VirtualGoodsHandler VGHandler
		{
			get { return DataFramework.Instance.VirtualGoodsHandler; }
		}

		public ISelectable Selectable { get; set; }

		public bool IsShowing { get; private set; }

		public void OnClose()
		{
			IsShowing = false;
			gameObject.SetActive(false);
		}

		void Awake()
		{
			Assert.IsTrue(price != null, "price != null");
			Assert.IsTrue(adButton != null, "adButton != null");
			
			product =
				DataFramework.Instance.GameConfig.GameConfiguration.GetProductById(
					DataFramework.Instance.GameConfig.UI.playPopup.boost1ProductId);
			price.text = product.price.gold.ToString();
		}
		/// <summary>
		/// With ads off, the panel height becomes half the base height plus 10, so a base height of
		/// 300 gives 160, and the ad button is hidden.
		/// </summary>
		public void SetActiveAdMode(bool active)
		{
			(this.transform as RectTransform).sizeDelta = new Vector2(baseSize.x, active ? baseSize.y : baseSize.y/2f + 10f);
			adButton.gameObject.SetActive(active);
		}

		public void Toggle()
		{
			IsShowing = !IsShowing;
			gameObject.SetActive(IsShowing);
		}

		public void OnPayHighlightPressed()
		{
			var result = VGHandler.BuyProduct(product, GoodAquiredTracking.Silent);
			ProcessResult(result);
		}

		public void OpenShop()
		{
			PopupManager.Instance.ShowPU(PopupType.Shop, OpenFlags.None, new ShopPopupData { hidePreviousPus = false });
		}

		private void ProcessResult(VirtualGoodsHandler.ConsumeVirtualGoodResponseType result)
		{
			// Result values other than these two leave the dialog open and do nothing.
			switch (result)
			{
				case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful:
					OnClose();
					// Selectable must be assigned before a purchase succeeds, since it is
					// dereferenced here.
					Selectable.SetSelected(true);
					break;
				case VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity:
					OpenShop();
					break;
			}
		}
		void OnEnable()
		{
			if (FTUEManager.Instance.IsRunningFTUE<RewardedVideoFTUE>())
			{
				StartCoroutine(DelayedFtueStep());
			}
		}
		
		private System.Collections.IEnumerator DelayedFtueStep()
		{
			// Waits one frame after enabling, so the FTUE step runs after the dialog has become
			// active.
			yield return null;
			FTUEManager.Instance.StepCurrentFTUE<RewardedVideoFTUE>(new RewardedVideoFTUEData { type = RewardedVideoType.FreeHighlightBoost, clickTarget = adButton});
		}
		void OnDisable()
		{
			if (gameObject.activeSelf)
			{
				OnClose();
			}
		}
	}
}
