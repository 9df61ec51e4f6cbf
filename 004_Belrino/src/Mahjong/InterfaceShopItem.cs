/*
 * Shows one shop entry: UpdateItem stores the shop entry, the store metadata and the configuration
 * product with the same id, then loads a package visual from Resources and fills in the gold
 * amount, price button, tag banner and heart banner. The helpers read only those stored fields, so
 * UpdateItem must set them before it calls the helpers. UpdateItem can run again on the same item,
 * because it replaces the package and the button listeners instead of adding more.
 */
namespace Belrino.Mahjong
{
	using System.IO;
	using Extension;
	using GameConfiguration;
	using GameConfiguration.UI.ShopPopup;
	using I2.Loc;
	using UnityEngine;
	using UnityEngine.Assertions;
	using UnityEngine.Events;
	using UnityEngine.Purchasing;
	using UnityEngine.UI;
	using Window;

	// ReSharper disable once ClassNeverInstantiated.Global
	public class InterfaceShopItem : MonoBehaviour
	{
		/// <summary>
		/// Resources subfolder that Path.Combine joins with the prefab name, so a prefab name "X"
		/// loads from the "ShopItem" folder.
		/// </summary>
		private static readonly string RessourcePath = "ShopItem";
		/// <summary>
		/// Fallback prefab, loaded from the same folder when the requested package prefab cannot be
		/// loaded.
		/// </summary>
		private static readonly string DefaultPackageName = "ShopPackage3";

		#region UI

		/// <summary>
		/// The plain and highlighted buttons each have their own price text; UpdateBuyButton shows
		/// only one pair, chosen by the shop entry's highlightButton flag.
		/// </summary>
		[SerializeField, UsedImplicitly] private Button buyButton;
		[SerializeField, UsedImplicitly] private Text costsText;
		[SerializeField, UsedImplicitly] private Button buyButtonHighlighted;
		[SerializeField, UsedImplicitly] private Text costsTextHighlighted;
		[SerializeField, UsedImplicitly] private Text goldAmountText;

		[SerializeField, UsedImplicitly] private GameObject heartBanner;
		[SerializeField, UsedImplicitly] private GameObject tagBanner;


		[SerializeField, UsedImplicitly] private TextFitter unlimitedHeartsText;
		[SerializeField, UsedImplicitly] private Text tagText;

		[SerializeField, UsedImplicitly] private Text heartHoursText;

		#endregion

		/// <summary>
		/// Package instance spawned by the latest CreatePackage call; the next call removes it
		/// before spawning a new one.
		/// </summary>
		private GameObject package;

		private GameConfiguration.UI.ShopPopup.Product shopProduct;
		/// <summary>
		/// Configuration product looked up by the shop entry's id; its goods give the gold count
		/// and the heart offer.
		/// </summary>
		private GameConfiguration.Product product;
		private ProductMetadata productMetadata;

		private void Awake ()
		{
			Assert.IsTrue (this.costsText != null, "costsText != null");
			Assert.IsTrue (this.buyButton != null, "buyButton != null");
			Assert.IsTrue (this.costsTextHighlighted != null, "costsTextHighlighted != null");
			Assert.IsTrue (this.buyButtonHighlighted != null, "buyButtonHighlighted != null");
			Assert.IsTrue (this.goldAmountText != null, "coinAmountText != null");
			Assert.IsTrue (this.heartBanner != null, "heartBanner != null");
			Assert.IsTrue (this.heartHoursText != null, "heartHoursText != null");
			Assert.IsTrue (this.unlimitedHeartsText != null, "unlimitedHeartsText != null");
			Assert.IsTrue (this.tagBanner != null, "tagBanner != null");
			Assert.IsTrue (this.tagText != null, "tagText != null");
		}

		private static GameConfigBehaviour GameConfig
		{
			get { return DataFramework.Instance.GameConfig; }
		}

		public void UpdateItem (GameConfiguration.UI.ShopPopup.Product shopProduct, ProductMetadata productMetadata, UnityAction action)
		{
			this.shopProduct = shopProduct;
			this.productMetadata = productMetadata;
			// The lookup result is not checked here; UpdateGold and UpdateHeartOffer read its
			// goods directly.
			this.product = GameConfig.GameConfiguration.GetProductById (shopProduct.id);

			this.CreatePackage (shopProduct.prefabName);
			this.UpdateGold ();
			this.UpdateBuyButton (action);
			this.UpdateTag ();
			this.UpdateHeartOffer ();
		}

		private void CreatePackage (string packagePrefabName)
		{
			// Drops the previous package so that repeated UpdateItem calls replace the visual
			// rather than stacking copies.
			if (this.package != null)
			{
				this.package.Destroy ();
			}

			var pckgPrefabNamePath = Path.Combine (RessourcePath, packagePrefabName);

			var res = Resources.Load (pckgPrefabNamePath, typeof (GameObject));
			Assert.IsTrue (res != null, "res != null");

			// If the named prefab is missing, the default package is loaded instead, after the
			// assert above has reported the failure.
			if (res == null)
			{
				// Default 
				pckgPrefabNamePath = Path.Combine (RessourcePath, DefaultPackageName);
				res = Resources.Load (pckgPrefabNamePath, typeof (GameObject));
				Assert.IsTrue (res != null, "package != null (also for default package)");
			}

			this.package = Instantiate (res) as GameObject;
			// Passing false keeps the prefab's local layout under this item, and being the first
			// sibling draws it behind the item's other UI children.
			this.package.transform.SetParent (this.transform, false);
			this.package.transform.SetAsFirstSibling ();
		}

		private void UpdateGold ()
		{
			this.goldAmountText.text = this.product.goods.gold.count.ToString ();
		}

		private void UpdateBuyButton (UnityAction action)
		{
			// The parent objects of both buttons are toggled, so only the container that matches
			// highlightButton is visible.
			this.buyButton.transform.parent.gameObject.SetActive (!this.shopProduct.highlightButton);
			this.buyButtonHighlighted.transform.parent.gameObject.SetActive (this.shopProduct.highlightButton);

			System.Action<Button, Text> SetButton = delegate (Button button, Text text)
			{
				var ci = this.productMetadata.localizedPriceString;

				text.text = ci;

				// Clearing earlier listeners stops a reused item from calling several buy actions
				// on one click.
				button.onClick.RemoveAllListeners ();
				button.onClick.AddListener (delegate { action (); });
			};

			if (this.shopProduct.highlightButton)
			{
				SetButton (this.buyButtonHighlighted, this.costsTextHighlighted);
			}
			else
			{
				SetButton (this.buyButton, this.costsText);
			}
		}

		private void UpdateTag ()
		{
			var tag = ScriptLocalization.Get (this.shopProduct.tagLocId);

			// An empty localized tag hides the banner, so entries without a tag show no banner.
			if (string.IsNullOrEmpty (tag))
			{
				this.tagBanner.SetActive (false);
			}
			else
			{
				this.tagBanner.SetActive (true);
				this.tagText.text = tag;
			}
		}

		private void UpdateHeartOffer ()
		{
			var h = this.product.goods.heart;
			// The heart banner appears only when the offer includes at least one heart.
			var valid = h.count > 0;
			this.heartBanner.SetActive (valid);
			if (valid)
			{
				// A duration that converts to 3 hours shows as "3" followed by the localized
				// "hour_short" text; fractional hours keep their decimals.
				var hours = h.duration.GetTimeSpan ().TotalHours;
				this.heartHoursText.text = hours + ScriptLocalization.Get ("hour_short");
			}
		}
	}
}
