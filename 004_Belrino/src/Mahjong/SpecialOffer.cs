/*
 * Fills a store panel for one special offer and handles buying it. Init looks up the offer's
 * configured product and adds one reward icon for each bundled good. It also builds a crossed-out
 * original price and a discount stamp by valuing every good in gold, then turning gold into money
 * through the cheapest gold package in the shop. BuyOffer subscribes to the IAP handler's result
 * events and starts the purchase; AfterPurchase drops both subscriptions and shows a gift popup or
 * a failure popup. While the panel is enabled, a repeating command updates the countdown once per
 * second.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Purchasing;
using TMPro;
using LitJson;
using CommandLibrary;
using I2.Loc;
using Belrino.Extension;

namespace Belrino.Mahjong
{
    public class SpecialOffer : MonoBehaviour
    {
        #region --- Constants ---
        private const string OffLocaId = "pu_offers_off";
        /// <summary>
        /// Horizontal spacing between reward icons. Each good that is added moves the next slot
        /// this far to the left.
        /// </summary>
        private const float GoodDistanceX = 1.63f;
        #endregion

        #region --- Inspector fields ---
        [SerializeField]
        private TextMeshPro goldText;

        [SerializeField]
        private TextMeshPro stampText;

        [SerializeField]
        private TextMeshPro oldPriceText;

        [SerializeField]
        private TextMeshPro newPriceText;

        [SerializeField]
        private TextMeshPro timerText;

        [SerializeField]
        private GameObject timer;

        [SerializeField]
        private Transform goodsContainer;

        [SerializeField]
        private InterfaceReward goodPrefab;
        #endregion

        #region --- Variables ---
        /// <summary>
        /// Configured product for the current offer. Init sets it, and AfterPurchase reads it again
        /// to build the gift after a successful purchase.
        /// </summary>
        private GameConfiguration.Product offerProduct;
        /// <summary>
        /// Offer passed to Init. BuyOffer reads its productID, and the countdown reads it every
        /// second.
        /// </summary>
        private OffersConfiguration.OfferWrapper offer;
        /// <summary>
        /// X position for the next reward icon. Init resets it to 0, and it drops by GoodDistanceX
        /// after each icon.
        /// </summary>
        private float goodOffsetX;
        #endregion

        #region --- Action Handler ---
        /// <summary>
        /// Called when a timed offer has no more time.
        /// </summary>
        public Action EndOfferAction { get; set; }
        #endregion

        #region --- Properties ---
        /// <summary>
        /// These shortcuts resolve the framework singletons again on every access rather than
        /// caching them.
        /// </summary>
        public static IAPHandler IAPHandler { get { return DataFramework.Instance.IAPHandler; } }
        protected static AnalyticsDataDispatching.AnalyticsDataDispatcher Analytics { get { return DataFramework.Instance.AnalyticsDataDispatcher; } }
        protected static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }
        protected static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
        protected static PopupManager PopupManager { get { return PopupManager.Instance; } }
        #endregion

        #region --- Functions ---
        /// <summary>
        /// User wants to buy this offer.
        /// </summary>
        public void BuyOffer()
        {
            // No valued buy offer without internet!
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                // The purchase is not started while offline; the error popup is the only feedback.
                PopupManager.ShowErrorPU(ErrorType.NoInternetConnection);
                return;
            }

            // The spinner stays up until AfterPurchase opens a result popup with
            // OpenFlags.HideSpinner.
            PopupManager.ShowSpinner = true;

            // Removing each handler before adding it keeps a single subscription if buy is pressed
            // again before a result arrives, so only one result popup opens.
            IAPHandler.PurchaseSucceeded -= HandlePurchaseSuccess;
            IAPHandler.PurchaseSucceeded += HandlePurchaseSuccess;

            IAPHandler.PurchaseFailed -= HandlePurchaseFail;
            IAPHandler.PurchaseFailed += HandlePurchaseFail;

            IAPHandler.BuyProductID(offer.productID);
        }

        private void HandlePurchaseSuccess(Product product, GameConfiguration.Product.Goods goods)
        {
            // Looks up the purchased product id in the game config and asserts that it exists,
            // then clears the timed offer before the success popup.
            GameConfiguration.Product iapProduct = GameConfig.Products.Find(p => p.id == product.definition.id);
            Assert.IsTrue(iapProduct != null, "iapProduct != null");

            GameConfig.ClearTimedOffer();
            // Show after purchase message
            AfterPurchase(new SaleResultData
            {
                success = true,
                I2Header = "pu_saleResult_SucessHeader",
                I2Text = "pu_saleResult_Sucess"
            });
        }

        private void HandlePurchaseFail(Product product)
        {
            // Show after purchase message
            AfterPurchase(new SaleResultData
            {
                success = false,
                I2Text = "pu_saleResult_Fail",
                I2Header = "pu_saleResult_FailHeader"
            });
        }

        /// <summary>
        /// Both handlers are removed here, so purchase results that come later no longer reach this
        /// panel.
        /// </summary>
        private void AfterPurchase(SaleResultData data)
        {
            // Cleanup
            IAPHandler.PurchaseSucceeded -= HandlePurchaseSuccess;
            IAPHandler.PurchaseFailed -= HandlePurchaseFail;
            if (data.success)
            {
                // On success the gift effect shows offerProduct's goods, and the SaleResult popup
                // is not used. On this path data matters only for its success flag.
                PopupManager.ShowPU(
                    PopupType.GiftEffect,
                    OpenFlags.KeepLevelUI | OpenFlags.HideSpinner,
                    new GiftEffectData
                    {
                        trackingType = GoodAquiredTracking.Purchase,
                        gift = new GiftData
                        {
                            giftType = GiftType.IAP,
                            goods = offerProduct.goods,
                            productId = offerProduct.id
                        },
                        onClose = () =>
                            {
                                // When the gift popup closes, the currency animation hold is
                                // released and the owner is notified through EndOfferAction.
                                InterfaceCurrency.HoldAnimation = false;
                                if (EndOfferAction != null)
                                {
                                    EndOfferAction();
                                }
                            }
                    }
                );
            }
            else
            {
                // On failure, the sale result popup opens with the failure localization keys held
                // in data.
                PopupManager.ShowPU(PopupType.SaleResult, OpenFlags.KeepLevelUI | OpenFlags.HideSpinner, data);
            }
        }
        #endregion

        #region --- Helper Functions ---
        /// <summary>
        /// Gets the product identifier from data set.
        /// </summary>
        /// <returns>The product identifier from JSON.</returns>
        /// <param name="data">Data.</param>
        private static string GetProductIdFromJSON(string data)
        {
            // Returns the empty string when the JSON cannot be parsed or has no product key. The
            // exception is logged, not rethrown.
            string productId = string.Empty;

            try
            {
                JsonData jsonData = JsonMapper.ToObject(data);
                productId = jsonData["product"].ToString();
            }
            catch (Exception e)
            {
                Logger.Log(Logger.LogCode.OfferConfigNotValid, e.Message, "Missing product in auto popup data.");
            }

            return productId;
        }

        /// <summary>
        /// Set given offer in store
        /// </summary>
        /// <param name="offer">Offer.</param>
        public void Init(OffersConfiguration.OfferWrapper offer)
        {
            // The field is stored before the null check, so a null offer also empties the
            // countdown, which reads this field every second.
            this.offer = offer;
            if (offer == null)
            {
                gameObject.SetActive(false);
                return;
            }

            // Find offer product in iap provider
            gameObject.SetActive(true);
            goodOffsetX = 0;
            // Old reward icons are removed so that repeated Init calls do not stack icons.
            goodsContainer.gameObject.ClearChildren();

            Assert.IsTrue(offer != null, "offer != null");

            offerProduct = GameConfig.GameConfiguration.GetProductById(offer.productID);
            Assert.IsTrue(offerProduct != null, "product != null");

            // Calculate new total value of gold plus added goods
            ProductMetadata productMeta = IAPHandler.GetProductMeta(offerProduct.id);
            Assert.IsTrue(productMeta != null, "productMeta != null");
            // The shop popup's products form the pool used to find the gold-to-money rate. The
            // assertion requires at least one of them.
            string[] productIds = GameConfig.UI.shopPopup.products.Select(p => p.id).ToArray();
            System.Collections.Generic.List<GameConfiguration.Product> gameConfigProducts = GameConfig.GameConfiguration.GetProductsByIds(productIds);
            Assert.IsTrue(!gameConfigProducts.IsNullOrEmpty(), "!shopProducts.IsNullOrEmpty()");

            #region Timer
            timer.SetActive(offer.timedButtonShowTimer);
            #endregion

            #region Stamp price
            //neu Preis
            GameConfiguration.Product smallestGoldPackage = gameConfigProducts.OrderBy(p => p.goods.gold.count).ToArray()[0];

            // Money per single gold coin. Example: a package of 100 gold for 0.99 gives 0.0099 per
            // gold.
            decimal singleGoldValue = IAPHandler.GetProductMeta(smallestGoldPackage.id).localizedPrice / smallestGoldPackage.goods.gold.count;
            decimal totalOriginalValue = new decimal(0);
            if (offerProduct.goods.gold != null)
            {
                goldText.text = offerProduct.goods.gold.count.ToString();
                // Gold in the offer is valued directly: 500 gold at 0.0099 per gold adds 4.95.
                totalOriginalValue += offerProduct.goods.gold.count * singleGoldValue;
            }

            // Each call adds an icon when that good is present and returns the good's money value;
            // absent goods add 0. Icons are laid out from right to left in this call order.
            totalOriginalValue += AddGood(offerProduct.goods.heart, GameConfig.Goods.heart, IconType.UnlimitedHearts, singleGoldValue);
            totalOriginalValue += AddGood(offerProduct.goods.powerUpBomb, GameConfig.Goods.powerUpBomb, IconType.PowerUpBomb, singleGoldValue);
            totalOriginalValue += AddGood(offerProduct.goods.powerUpTime, GameConfig.Goods.powerUpTime, IconType.PowerUpTime, singleGoldValue);
            totalOriginalValue += AddGood(offerProduct.goods.powerUpHint, GameConfig.Goods.powerUpHint, IconType.PowerUpHint, singleGoldValue);
            totalOriginalValue += AddGood(offerProduct.goods.powerUpShuffle, GameConfig.Goods.powerUpShuffle, IconType.PowerUpShuffle, singleGoldValue);
            totalOriginalValue += AddGood(offerProduct.goods.boostScore, GameConfig.Goods.boostScore, IconType.BoostScore, singleGoldValue);
            totalOriginalValue += AddGood(offerProduct.goods.boostBombs, GameConfig.Goods.boostBombs, IconType.BoostBombs, singleGoldValue);
            totalOriginalValue += AddGood(offerProduct.goods.boostHighlight, GameConfig.Goods.boostHighlight, IconType.BoostHighlight, singleGoldValue);
            // The total is rounded up to a whole unit and one cent is taken off to look like a
            // shop price: 12.30 becomes 12.99.
            decimal totalOriginalPriceMinus1 = Math.Ceiling(totalOriginalValue) - new decimal(0.01);
            string productPriceString = productMeta.localizedPriceString;
            newPriceText.text = productPriceString;

            // Discount against that old price, floored to a whole percent. Example: old price
            // 12.99 and store price 4.99 give 61.58, floored to 61.
            decimal percent = Math.Floor(((totalOriginalPriceMinus1 - productMeta.localizedPrice) / totalOriginalPriceMinus1) * 100);

            // A percent that is not a multiple of 5 is rounded down to one: 61 becomes 60, while
            // 60 stays 60.
            if ((Decimal.ToInt32(percent) % 5) != 0)
            {
                percent = Math.Floor(percent / 5) * 5;
            }

            // The localized template receives the percent as its first format argument.
            stampText.text = String.Format(ScriptLocalization.Get("pa_store_offerDiscount"), percent);

            //alt Preis
            string totalOriginalPriceMinus1String = totalOriginalPriceMinus1.ToString();
            string productPriceMetaString = productMeta.localizedPrice.ToString();

            // Different local language requirements like comma instead of dot
            if (productPriceString.Contains(","))
            {
                // Both numbers get a comma decimal mark so the numeric part can be found inside
                // the store string: meta price text 4.99 becomes 4,99, and old price 12.99 becomes
                // 12,99.
                totalOriginalPriceMinus1String = totalOriginalPriceMinus1String.Replace(".", ",");
                productPriceMetaString = productPriceMetaString.Replace(".", ",");
            }

            // The store's formatted price is reused with only its number swapped, so currency
            // symbol and layout stay the same: 4,99 € becomes 12,99 €. If the number text is not
            // found as-is, the string is left unchanged.
            oldPriceText.text = productPriceString.Replace(productPriceMetaString, totalOriginalPriceMinus1String);
            #endregion
        }

        /// <summary>
        /// Money value of one good: gold per unit from the good's base-price product, times money
        /// per gold, times the good's size. Size is the count, or the duration in minutes when the
        /// count is not positive. Example: a base product of 90 gold for 3 bombs gives 30 gold
        /// each, and 2 bombs at 0.0099 per gold give 0.594.
        /// </summary>
        private static decimal GetOriginalPrice(GameConfiguration.Product.Goods.Good good, GameConfiguration.Goods.Good goodConfig, decimal goldValue)
        {
            string basePriceProductId = goodConfig.basePriceProductId;
            Assert.IsTrue(!basePriceProductId.IsNullOrEmpty(), "!basePriceProductId.IsNullOrEmpty()");

            GameConfiguration.Product basePriceProduct = GameConfig.GameConfiguration.GetProductById(basePriceProductId);
            Assert.IsTrue(basePriceProduct != null, "basePriceProduct != null");

            double goodSizeDivider = (good.count > 0) ? good.count : good.duration.GetTimeSpan().TotalMinutes;
            return GetProductValue(basePriceProduct) * goldValue * (decimal)goodSizeDivider;
        }

        /// <summary>
        /// Add a good container for the given good.
        /// </summary>
        /// <returns>amount of gold of the good.</returns>
        /// <param name="good">Good.</param>
        /// <param name="icon">Icon.</param>
        private decimal AddGood(GameConfiguration.Product.Goods.Good good, GameConfiguration.Goods.Good goodConfig, IconType icon, decimal goldValue)
        {
            if (good == null)
                return new decimal(0);

            // A good with neither a positive duration nor a positive count gets no icon and adds
            // no value.
            if (good.duration.GetTimeSpan().TotalMinutes <= 0d && good.count <= 0)
                return new decimal(0);

            InterfaceReward goodContainer = Instantiate<InterfaceReward>(goodPrefab);
            goodContainer.IconType = icon;
            // Passing false keeps the prefab's local position, rotation and scale under the
            // container.
            goodContainer.transform.SetParent(goodsContainer, false);
            // Each icon is placed at the current offset, then the offset moves left for the next
            // one: 0, -1.63, -3.26.
            goodContainer.transform.SetLocalX(goodOffsetX);
            goodOffsetX -= GoodDistanceX;

            var timeSpan = good.duration.GetTimeSpan();
            goodContainer.Duration = timeSpan;
            goodContainer.Amount = good.count;

            return GetOriginalPrice(good, goodConfig, goldValue);
        }

        /// <summary>
        /// Calculates the cost of a specific purchase via gold price.
        /// </summary>
        /// <returns>The product value.</returns>
        /// <param name="goodProduct">Good product.</param>
        private static decimal GetProductValue(GameConfiguration.Product goodProduct)
        {
            // Gold price per unit of the first good found, checked in this order: bomb, hint,
            // time, shuffle, boost bombs, boost score, boost highlight. Hearts give gold per
            // minute instead: 120 gold for 60 minutes gives 2. A product with none of these goods,
            // or with hearts of no positive duration, gives 0.
            decimal retVal = new decimal(0);

            if (goodProduct.goods.powerUpBomb != null && goodProduct.goods.powerUpBomb.count > 0)
            {
                retVal += (decimal)goodProduct.price.gold / goodProduct.goods.powerUpBomb.count;
            }
            else if (goodProduct.goods.powerUpHint != null && goodProduct.goods.powerUpHint.count > 0)
            {
                retVal += (decimal)goodProduct.price.gold / goodProduct.goods.powerUpHint.count;
            }
            else if (goodProduct.goods.powerUpTime != null && goodProduct.goods.powerUpTime.count > 0)
            {
                retVal += (decimal)goodProduct.price.gold / goodProduct.goods.powerUpTime.count;
            }
            else if (goodProduct.goods.powerUpShuffle != null && goodProduct.goods.powerUpShuffle.count > 0)
            {
                retVal += (decimal)goodProduct.price.gold / goodProduct.goods.powerUpShuffle.count;
            }
            else if (goodProduct.goods.boostBombs != null && goodProduct.goods.boostBombs.count > 0)
            {
                retVal += (decimal)goodProduct.price.gold / goodProduct.goods.boostBombs.count;
            }
            else if (goodProduct.goods.boostScore != null && goodProduct.goods.boostScore.count > 0)
            {
                retVal += (decimal)goodProduct.price.gold / goodProduct.goods.boostScore.count;
            }
            else if (goodProduct.goods.boostHighlight != null && goodProduct.goods.boostHighlight.count > 0)
            {
                retVal += (decimal)goodProduct.price.gold / goodProduct.goods.boostHighlight.count;
            }
            else if (goodProduct.goods.heart != null)
            {
                // Special treatment for unlimited hearts because value depends on duration      
                if (goodProduct.goods.heart.duration.GetTimeSpan().TotalMinutes > 0)
                {
                    retVal += (decimal)(goodProduct.price.gold / goodProduct.goods.heart.duration.GetTimeSpan().TotalMinutes);
                }
            }

            return retVal;
        }

        /// <summary>
        /// Update the remaining time (today, for timd offers.)
        /// </summary>
        private void UpdateOfferRemainingTime()
        {
            // Only timed offers show a countdown; any other offer, or no offer, clears the text.
            if (offer != null && offer.OfferType == OfferType.Timed)
            {
                double remainingTime = (offer.ExpirationDate - DateTime.UtcNow).TotalSeconds;

                // Once under 10 seconds remain, EndOfferAction runs on every tick, also after
                // expiry, for as long as the panel stays enabled with this offer.
                if (remainingTime < 10 && EndOfferAction != null)
                {
                    EndOfferAction();
                }

                if (remainingTime < 0)
                {
                    // The value is clamped so that an expired offer shows 00:00:00 rather than
                    // negative parts.
                    remainingTime = 0;
                }

                // Example: 3725 seconds gives 1 hour, 2 minutes and 5 seconds, shown as 01:02:05.
                // Hours do not wrap at 24.
                int hours = (int)Math.Floor(remainingTime / (60 * 60));
                int minutes = (int)Math.Floor((remainingTime / 60) % 60);
                int seconds = (int)remainingTime % 60;

                timerText.text = hours.ToString("00") + ":" + minutes.ToString("00") + ":" + seconds.ToString("00");
            }
            else
            {
                timerText.text = String.Empty;
            }
        }
        #endregion

        #region --- Unity methods ---
        private void OnEnable()
        {
            // The repeating command runs the timer update and then waits one second, again and
            // again.
            CommandQueue queue = new CommandQueue();
            queue.Enqueue(
                Commands.RepeatForever(
                    Commands.Do(() => UpdateOfferRemainingTime()),
                    Commands.WaitForSeconds(1.0)
                )
            );

            // The queue runs as a coroutine on this component, so StopAllCoroutines in OnDisable
            // ends it and each OnEnable starts a fresh one.
            StartCoroutine(queue.WaitTillFinished(true));
        }

        private void OnDisable()
        {
            StopAllCoroutines();
        }

        private void Awake()
        {
            // Init and the countdown use these inspector references, so they must be assigned.
            Assert.IsTrue(oldPriceText != null, "oldPriceText != null");
            Assert.IsTrue(goodsContainer != null, "goodsContainer != null");
            Assert.IsTrue(timer != null, "timer != null");
            Assert.IsTrue(goldText != null, "goldText != null");
        }
        #endregion
    }
}
