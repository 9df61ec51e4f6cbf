/*
 * Builds the heart shop's tiles as children of this object and handles what each tile does when
 * pressed. CreateHeartPackages lays tiles on a three-column grid: a gold heart refill, a Facebook
 * friend request, a rewarded ad, up to three unlimited-heart offers, and a one-time real-money
 * extra heart slot. Gold purchases go straight through VGHandler. The real-money purchase
 * subscribes to IAPHandler events that AfterPurchase or OnDestroy later remove. Configuration,
 * user data and handlers are all read through DataFramework.Instance on each access.
 */
using System;
using System.Linq;
using Facebook.Unity;
using I2.Loc;
using UnityEngine;
using Belrino.Extension;
using UnityEngine.Assertions;
using Product = UnityEngine.Purchasing.Product;

namespace Belrino.Mahjong
{
	public class HeartItemManager : MonoBehaviour
	{
		/// <summary>
		/// Localization keys for the offer duration label; the translated text is used as a format
		/// string with the day count inserted.
		/// </summary>
		private const string LocStringDay = "pu_offers_day";
		private const string LocStringDays = "pu_offers_days";

		[SerializeField] private Sprite heartIconSmall;
		[SerializeField] private Sprite heartIconBig;
		[SerializeField] private Sprite heartIconUnlimited;
		[SerializeField] private ShopItem itemPrefab;

		/// <summary>
		/// Set only when the rewarded-ad tile is built; if it is skipped on a later rebuild, the
		/// field keeps its earlier value.
		/// </summary>
		private FreeHeartAdManager adBehaviour;

		private static FBHandler FbHandler => DataFramework.Instance.FBHandler;
		private static IAPHandler IAPHandler => DataFramework.Instance.IAPHandler;
		private static VirtualGoodsHandler VGHandler => DataFramework.Instance.VirtualGoodsHandler;
		protected static GameConfigBehaviour GameConfig => DataFramework.Instance.GameConfig;
		protected static UserDataBehaviour UserData => DataFramework.Instance.UserData;
		protected static PopupManager PopupManager => PopupManager.Instance;
	    public FreeHeartAdManager AdBehaviour => adBehaviour;

		/// <summary>
		/// Returns false until the IAP handler is initialized, then true only if every configured
		/// shop product has store metadata; an empty product list counts as valid.
		/// </summary>
		public bool ValidateShopProducts()
		{
			if (IAPHandler.IsInitialized == false)
				return false;

			var gameConfigProducts = GameConfig.GameConfiguration.ui.shopPopup.products;
			var validProducts = gameConfigProducts.TrueForAll(p => IAPHandler.GetProductMeta(p.id) != null);
			return validProducts;
		}

		private void OnDestroy()
		{
			// The handler properties read through DataFramework.Instance, so unsubscribing is
			// skipped once DataFramework reports itself gone.
			if (DataFramework.IsNull == false)
			{
				IAPHandler.PurchaseSucceeded -= HandlePurchaseSuccess;
				IAPHandler.PurchaseFailed -= HandlePurchaseFail;
			}
		}
		
		public void Clear()
		{
			gameObject.ClearChildren();
		}
		
		/// <summary>
		/// Each tile's position comes from randomOrderIndex: x = DistanceBetweenItems.x * (index %
		/// 3 - 1) and y = DistanceBetweenItems.y * (index / 3). Index 0 is left, 1 is middle and 2
		/// is right of row 0, and index 3 starts row 1. The return value is half a row past the
		/// last unlimited or extra-heart tile, and 0 when isOutOfHeartsPU skips them.
		/// </summary>
		public float CreateHeartPackages(Action outOfGoldAction, Action<string> errorAction = null, bool isOutOfHeartsPU = false)
		{
			var height = 0f;
			var randomOrderIndex = 0;

			gameObject.ClearChildren();

			ShopItem shopItem;
			
			if (isOutOfHeartsPU == false)
			{
				shopItem = Instantiate(itemPrefab);
				shopItem.transform.SetParent(transform, false);
				shopItem.transform.localPosition += new Vector3
				{
					x = PageStore.DistanceBetweenItems.x * ((randomOrderIndex % 3) - 1),
					y = PageStore.DistanceBetweenItems.y * (randomOrderIndex / 3)
				};

				shopItem.UpdateItem(heartIconSmall,
					ShopItem.BackgroundType.Heart,
					ShopItem.BannerType.Green,
					I2.Loc.ScriptLocalization.Get("pu_newHearts_refill"),
					string.Empty,
					"<sprite=\"ShopCoin\" index=0>" + GetHeartRefillProduct().price.gold,
					() =>
					{
						// If hearts are already full, the error goes to errorAction when one is
						// given, otherwise to a message popup, and nothing is bought.
						string message = null;
						
						if (UserData.Consumables.HasMaxHearts())
						{
							message = ScriptLocalization.Get("pu_error_heartsFull");
							if (errorAction != null)
							{
								errorAction(message);
							}
							else
							{
								PopupManager.ShowPU(PopupType.Message, OpenFlags.None, new MessageData { messageType = PopupMessageType.Error, uniqueMessage = message });
							}

							return;
						}

						// Only Successful and InsufficentQuantity are acted on; any other response
						// leaves the tile silent.
						var result = VGHandler.BuyProduct(GetHeartRefillProduct(), GoodAquiredTracking.Silent);
						if (result == VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful)
						{
							UserData.Consumables.RefillHearts();
						}
						else if (result == VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity)
						{
							outOfGoldAction();
						}
					}, string.Empty, ShopItem.SpecialIconType.None);
				shopItem.gameObject.AddComponent<HeartRefillUpdater>().Init(shopItem);
			}

			// Incremented even when the refill tile was skipped, so the Facebook tile always takes
			// the middle slot of the first row.
			randomOrderIndex++;

			shopItem = Instantiate(itemPrefab);
			shopItem.transform.SetParent(transform, false);
			shopItem.transform.localPosition += new Vector3
			{
				x = PageStore.DistanceBetweenItems.x * ((randomOrderIndex % 3) - 1),
				y = PageStore.DistanceBetweenItems.y * (randomOrderIndex / 3)
			};

			shopItem.UpdateItem(heartIconBig,
				ShopItem.BackgroundType.Heart,
				ShopItem.BannerType.Green,
				string.Empty,
				I2.Loc.ScriptLocalization.Get("pu_newHearts_freeHeart"),
				I2.Loc.ScriptLocalization.Get("pu_newHearts_fb"),
				() =>
				{
					// When not logged in, the request popup opens only after a successful login,
					// and a failed login shows the no-connection error.
					if (FB.IsLoggedIn)
					{
						OpenFBRequestPu();
					}
					else
					{
						FbHandler.Login(OpenFBRequestPu, () => PopupManager.ShowErrorPU(ErrorType.NoInternetConnection));
					}
				}, "+1", ShopItem.SpecialIconType.Facebook);

			if (GameConfig.AdsConfiguration.HasAnyRewardedAdId())
			{
				randomOrderIndex++;
				shopItem = Instantiate(itemPrefab);
				shopItem.transform.SetParent(transform, false);
				shopItem.transform.localPosition += new Vector3
				{
					x = PageStore.DistanceBetweenItems.x * ((randomOrderIndex % 3) - 1),
					y = PageStore.DistanceBetweenItems.y * (randomOrderIndex / 3)
				};

				// The ad manager lives on the tile itself and receives the tile's texts through
				// Inject, so it can update them itself.
				adBehaviour = shopItem.gameObject.AddComponent<FreeHeartAdManager>();
				shopItem.UpdateItem(heartIconBig,
									ShopItem.BackgroundType.Heart,
									ShopItem.BannerType.Green,
									string.Empty,
									I2.Loc.ScriptLocalization.Get("pu_newHearts_freeHeart"),
									string.Empty,
									adBehaviour.OnFreeHeartButtonPressed, 
									"+1", 
									ShopItem.SpecialIconType.Ad);

				adBehaviour.Inject(shopItem.PriceText, shopItem.HeartIconText, shopItem, errorAction);
			}
				
			if (isOutOfHeartsPU == false)
			{
				for (int i = 0; i < 3; i++)
				{
					// Incremented before the null check, so a missing id leaves an empty grid slot
					// rather than shifting later tiles.
					randomOrderIndex++;
					// ElementAtOrDefault yields null when fewer than i + 1 ids are configured, and
					// that slot is then skipped.
					var targetId = GameConfig.UI.newHeartsPopup.unlimitedHeartProductIds.ElementAtOrDefault(i);
					if(targetId == null)
						continue;

					var product = GetUnlimitedHeartProduct(targetId);

					shopItem = Instantiate(itemPrefab);
					shopItem.transform.SetParent(transform, false);
					shopItem.transform.localPosition += new Vector3
					{
						x = PageStore.DistanceBetweenItems.x * ((randomOrderIndex % 3) - 1),
						y = PageStore.DistanceBetweenItems.y * (randomOrderIndex / 3)
					};
					height = shopItem.transform.localPosition.y + PageStore.DistanceBetweenItems.y / 2;

					// Casting to int truncates the duration: 36 hours gives 1 and uses the
					// singular key, and 72 hours gives 3 and uses the plural key.
					var duration = (int)product.goods.heart.duration.GetTimeSpan().TotalDays;
					string durationString = string.Format(I2.Loc.ScriptLocalization.Get(duration == 1 ? LocStringDay : LocStringDays), duration);


					shopItem.UpdateItem(heartIconUnlimited,
										ShopItem.BackgroundType.Heart,
										ShopItem.BannerType.Green,
										durationString,
										string.Empty,
										"<sprite=\"ShopCoin\" index=0>" + product.price.gold,
										() =>
										{
											VirtualGoodsHandler.ConsumeVirtualGoodResponseType result = VGHandler.BuyProduct(product, GoodAquiredTracking.Silent);
											if (result == VirtualGoodsHandler.ConsumeVirtualGoodResponseType.Successful)
											{
												// A successful unlimited purchase also refills the
												// current hearts.
												UserData.Consumables.RefillHearts();
											}
											else if (result == VirtualGoodsHandler.ConsumeVirtualGoodResponseType.InsufficentQuantity)
											{
												outOfGoldAction();
											}
										}, string.Empty, ShopItem.SpecialIconType.None);
				}

				// Offered only while the user lacks the first additional heart and all shop
				// products have store metadata, since the price label reads that metadata.
				if (UserData.Consumables.HasFirstAdditionalHeart == false && ValidateShopProducts())
				{
					randomOrderIndex++;
					shopItem = Instantiate(itemPrefab);
					shopItem.transform.SetParent(transform, false);
					shopItem.transform.localPosition += new Vector3
					{
						x = PageStore.DistanceBetweenItems.x * ((randomOrderIndex % 3) - 1),
						y = PageStore.DistanceBetweenItems.y * (randomOrderIndex / 3)
					};
					height = shopItem.transform.localPosition.y + PageStore.DistanceBetweenItems.y / 2;

					shopItem.UpdateItem(heartIconSmall,
										ShopItem.BackgroundType.Heart,
										ShopItem.BannerType.Green,
										I2.Loc.ScriptLocalization.Get("pu_newHearts_firstAdditionalHeart"),
										string.Empty, 
										IAPHandler.GetProductMeta(GetAdditionalHeartProductId()).localizedPriceString,
                                        ()=>
                                        {
											BuyIPAProduct(GetAdditionalHeartProductId());
										}, (UserData.Consumables.MaxHearts + 1).ToString(), ShopItem.SpecialIconType.None);

					// The heart text on this tile is moved and resized with fixed values that
					// differ from the prefab's layout.
					var heartIconRect = shopItem.HeartIconText.transform as RectTransform;
					heartIconRect.anchoredPosition = new Vector2 { y = 0.11f };
					heartIconRect.sizeDelta = new Vector2 { x = heartIconRect.sizeDelta.x, y = 0.5f };
				}
			}
			
			return height;
		}

        private void OpenFBRequestPu()
        {
            PopupManager.ShowPU(PopupType.AskFriends, OpenFlags.None, null);
        }

		private void HandlePurchaseSuccess(Product product, GameConfiguration.Product.Goods goods)
        {
	        var data = new SaleResultData
	        {
		        success = true,
		        I2Header = "pu_saleResult_SucessHeader",
		        onClose = () => { InterfaceCurrency.HoldAnimation = false; },
		        I2Text = "pu_saleResult_Sucess"
	        };
			AfterPurchase();
			// Holds the currency animation while the result popup is open; the popup's onClose
			// releases it.
			InterfaceCurrency.HoldAnimation = true;
			PopupManager.ShowPU(PopupType.SaleResult, OpenFlags.KeepLevelUI | OpenFlags.HideSpinner | OpenFlags.ShowBGRays, data);
        }

		private void HandlePurchaseFail(Product product)
        {
	        var data = new SaleResultData
	        {
		        success = false,
		        I2Text = "pu_saleResult_Fail",
		        I2Header = "pu_saleResult_FailHeader"
	        };
			AfterPurchase();
			PopupManager.ShowPU(PopupType.SaleResult, OpenFlags.KeepLevelUI | OpenFlags.HideSpinner, data);
        }

		/// <summary>
		/// Unsubscribes all purchase events.
		/// </summary>
		private void AfterPurchase()
		{
			IAPHandler.PurchaseSucceeded -= HandlePurchaseSuccess;
			IAPHandler.PurchaseFailed -= HandlePurchaseFail;
		}

		private void BuyIPAProduct(string productId)
		{
			// With no network the purchase is never started, so no handlers are subscribed.
			if (Application.internetReachability == NetworkReachability.NotReachable)
			{
				PopupManager.ShowErrorPU(ErrorType.NoInternetConnection);
				return;
			}

			PopupManager.AutoPopupManager.Clear();
			PopupManager.ShowSpinner = true;

			// Removing each handler before adding it keeps exactly one subscription even after
			// repeated taps.
			IAPHandler.PurchaseSucceeded -= HandlePurchaseSuccess;
			IAPHandler.PurchaseSucceeded += HandlePurchaseSuccess;
			IAPHandler.PurchaseFailed -= HandlePurchaseFail;
			IAPHandler.PurchaseFailed += HandlePurchaseFail;

			IAPHandler.BuyProductID(productId);
		}
		
		/// <summary>
		/// Clamps negative values to zero, then formats as minutes:seconds, for example 125 seconds
		/// gives "02:05".
		/// </summary>
		private static string GetRefillingTime()
		{
			var seconds = (float)UserData.Consumables.NextHeartInSeconds;
			seconds = Math.Max(seconds, 0f);
			return Math.Floor(seconds / 60).ToString("00") +":" + (seconds % 60).ToString("00");
		}
		
		/// <summary>
		/// Unity assertions check that the configured refill product exists and grants at least one
		/// heart.
		/// </summary>
		public static GameConfiguration.Product GetHeartRefillProduct()
		{
			var hpId = GameConfig.UI.newHeartsPopup.heartRefillProductId;
			var product = GameConfig.GameConfiguration.GetProductById(hpId);
			Assert.IsTrue(product != null, "product != null");
			Assert.IsTrue(product.goods.heart.count > 0, "product.goods.heart.count > 0");

			return product;
		}
		
		private static string GetAdditionalHeartProductId()
		{
			return GameConfig.UI.newHeartsPopup.additionalHeartProductId;
		}

		/// <summary>
		/// Applies the same existence and positive heart-count assertions as the refill product
		/// lookup, for a caller-chosen id.
		/// </summary>
		private static GameConfiguration.Product GetUnlimitedHeartProduct(string productId)
		{
			var product = GameConfig.GameConfiguration.GetProductById(productId);
			Assert.IsTrue(product != null, "product != null");
			Assert.IsTrue(product.goods.heart.count > 0, "product.goods.heart.count > 0");

			return product;
		}
	}
}
