/*
 * Builds the shop's gold-package grid from the configured shop products and runs in-app purchases
 * started from those items. CreateGoldPackages instantiates up to six item prefabs in a
 * three-column grid and gives each its goods count, store price and a buy callback. A buy click
 * checks connectivity, subscribes to the IAPHandler's success and failure events and starts the
 * purchase. Whichever event fires unsubscribes both through AfterPurchase and shows a gift or
 * failure popup. OnFinished runs when that popup closes, or on disable if no purchase was started.
 */
using UnityEngine;
using System;
using Belrino.Extension;
using static Belrino.Mahjong.GameConfiguration.UI.ShopPopup;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using I2.Loc;

using static Belrino.Mahjong.GameConfiguration;

using Product = Belrino.Mahjong.GameConfiguration.UI.ShopPopup.Product;

namespace Belrino.Mahjong
{
    public class IAPItemManager : MonoBehaviour
    {
        /// <summary>
        /// Raised after a successful purchase only when the user was not a payer as the purchase
        /// began. For such users CreateGoldPackages shows the purchase text and returns one unit
        /// less height.
        /// </summary>
        public static event EventHandler TriggerHeightChangeListener;

        [SerializeField]
        private IconProvider iconProvider;

        [SerializeField]
        private GameObject itemPrefab;

        /// <summary>
        /// When true, each purchase result closes the current popup, and the purchase text keeps
        /// its own position.
        /// </summary>
        [SerializeField]
        private bool isPU = false;

        [SerializeField]
        private GameObject purchaseText;

        /// <summary>
        /// Set once a purchase starts. While it is true, OnDisable leaves OnFinished to the result
        /// popups, so it does not run twice. OnEnable resets it.
        /// </summary>
        private bool OnFinishedDelegated = false;
        private bool wasNoPayer;

        /// <summary>
        /// Caps how many products are considered and bounds the icon index clamp.
        /// </summary>
        private static readonly int MaxItems = 6;

        protected static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }
        protected static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
        protected static PopupManager PopupManager { get { return PopupManager.Instance; } }

        private static IAPHandler IAPHandler { get { return DataFramework.Instance.IAPHandler; } }

        public Action OnFinished { get; set; }

        private void HandlePurchaseSuccess(UnityEngine.Purchasing.Product product, GameConfiguration.Product.Goods goods)
        {
            if (wasNoPayer)
            {
                if(TriggerHeightChangeListener != null)
                {
                    TriggerHeightChangeListener(this, EventArgs.Empty);
                }
            }

            AfterPurchase();

            // The currency animation is held while the gift popup is open and released in its
            // onClose, just before OnFinished.
            InterfaceCurrency.HoldAnimation = true;

            PopupManager.ShowPU(PopupType.GiftEffect, OpenFlags.KeepLevelUI | OpenFlags.HideSpinner, new GiftEffectData
            {
                trackingType = GoodAquiredTracking.Purchase,
                gift = new GiftData { giftType = GiftType.IAP, goods = goods },
                onClose = () =>
                {
                    InterfaceCurrency.HoldAnimation = false;

                    if (null != OnFinished)
                    {
                        OnFinished();
                    }
                }
            });
        }

        private void HandlePurchaseFail(UnityEngine.Purchasing.Product product)
        {
            // OnFinished is read here, so the failure popup calls the delegate set at this moment.
            var saleResultData = new SaleResultData
            {
                onClose = OnFinished,
                success = false,
                I2Text = "pu_saleResult_Fail",
                I2Header = "pu_saleResult_FailHeader"
            };

            AfterPurchase();

            PopupManager.ShowPU(PopupType.SaleResult, OpenFlags.KeepLevelUI | OpenFlags.HideSpinner, saleResultData);
        }

        /// <summary>
        /// Both handlers are removed whatever the result was, so a later purchase reaches this
        /// instance only after another BuyIPAProduct.
        /// </summary>
        private void AfterPurchase()
        {
            IAPHandler.PurchaseSucceeded -= HandlePurchaseSuccess;
            IAPHandler.PurchaseFailed -= HandlePurchaseFail;
            if (isPU)
            {
                PopupManager.ClosePU(false);
            }
        }

        private void OnEnable()
        {
            OnFinishedDelegated = false;
        }

        private void OnDisable()
        {
            // Covers closing the shop without buying. After a purchase starts, the result popup
            // calls OnFinished instead.
            if (null != OnFinished && !OnFinishedDelegated)
            {
                OnFinished();
            }
        }

        private void BuyIPAProduct(string productId)
        {
            // Payer state is captured before the purchase so HandlePurchaseSuccess can tell a
            // first purchase.
            wasNoPayer = !UserData.Settings.IsPayer;

            // Offline returns before OnFinishedDelegated is set, so disabling still calls
            // OnFinished.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                PopupManager.ShowErrorPU(ErrorType.NoInternetConnection);
                
                return;
            }

            OnFinishedDelegated = true;
            PopupManager.AutoPopupManager.Clear();
            PopupManager.ShowSpinner = true;

            // Removing before adding keeps one subscription even after repeated clicks. Removing a
            // handler that was never added does nothing.
            IAPHandler.PurchaseSucceeded -= HandlePurchaseSuccess;
            IAPHandler.PurchaseSucceeded += HandlePurchaseSuccess;

            IAPHandler.PurchaseFailed -= HandlePurchaseFail;
            IAPHandler.PurchaseFailed += HandlePurchaseFail;

            IAPHandler.BuyProductID(productId);
        }

        void OnDestroy()
        {
            // During teardown the DataFramework may be gone, and IAPHandler would dereference it.
            if (!DataFramework.IsNull)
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
        /// Returns the last placed item's y plus half a row, one less for non-payers. Returns 0
        /// when nothing is placed.
        /// </summary>
        public float CreateGoldPackages()
        {
            float lastHeight = 0;
            gameObject.ClearChildren();

            List<Product> products = GameConfig.GameConfiguration.ui.shopPopup.products;
            // Skipped products still use up one of the six slots and leave a gap, because
            // positions come from index.
            for (int index = 0; index < Mathf.Min(products.Count, MaxItems); index++)
            {
                Product shopProduct = products[index];
                // Hidden from non-payers only.
                if (shopProduct.id == "storeGoldPack14000-4.0.1" && !UserData.Settings.IsPayer)
                {
                    continue;
                }

                GameObject itemObject = Instantiate(itemPrefab);
                itemObject.transform.SetParent(transform, false);

                // Example: index 4 gives column 4 % 3 - 1 = 0 (middle) and row 4 / 3 = 1, so the
                // offset is (0, DistanceBetweenItems.y). Index 0 gives (-DistanceBetweenItems.x,
                // 0).
                itemObject.transform.localPosition += new Vector3
                {
                    x = PageStore.DistanceBetweenItems.x * ((index % 3) - 1),
                    y = PageStore.DistanceBetweenItems.y * (index / 3)

                };

                lastHeight = itemObject.transform.localPosition.y + PageStore.DistanceBetweenItems.y / 2;

                ProductMetadata productMeta = IAPHandler.GetProductMeta(shopProduct.id);
                GameConfiguration.Product productConfig = GameConfig.GameConfiguration.GetProductById(shopProduct.id);
                var item = itemObject.GetComponent<ShopItem>();

                // The icon index is clamped to 0..MaxItems. shopProduct is declared inside the
                // loop, so each item's buy callback captures its own product id.
                item.UpdateItem(iconProvider.GetIcon(IconType.GoldStoreIcons, Mathf.Clamp(shopProduct.iconIndex, 0, MaxItems)),
                                ShopItem.BackgroundType.Gold,
                                ShopItem.BannerType.Red,
                                productConfig.goods.gold.count.ToString(),
                                ScriptLocalization.Get(shopProduct.tagLocId),
                                productMeta.localizedPriceString,
                                () => { BuyIPAProduct(shopProduct.id); },
                                string.Empty,
                                ShopItem.SpecialIconType.None);
                item.CheckUnlimitedHearBanner(productConfig.goods.heart);


                // Set on every pass, so the final state follows the payer flag. For a non-popup
                // shop the text is placed at two row spacings minus one unit.
                if(!UserData.Settings.IsPayer)
                {
                    purchaseText.SetActive(true);
                    if(!isPU)
                    { 
                        purchaseText.transform.localPosition = new Vector3()
                        {
                            x = 0,
                            y = -1 + PageStore.DistanceBetweenItems.y * 2
                        };
                    }

                    // lastHeight is reassigned for each item, so only the last placed item's
                    // decrement reaches the result.
                    lastHeight--;
                }
                else
                    purchaseText.SetActive(false);
            }

            return lastHeight;
        }
    }
}
