/*
 * Runs purchases through IAPHandler once it reports IsInitialized. UnityPurchasing.StandInPaid
 * decides whether billing treats a purchase as paid, and a StoreBuyGoods handler on
 * AmazonLambdaClient answers the receipt check. A paid purchase with an accepted receipt is
 * expected to grant its goods and set IsPayer; an unpaid purchase or a refused receipt is expected
 * to fail with gold unchanged. Two tests go through the screens instead: a timed offer bought from
 * its popup, and the store page's extra heart slot.
 */
using System;
using System.IO;
using System.Linq;
using System.Text;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Belrino.Mahjong;
using LitJson;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Social
{
    /// <summary>
    /// Purchases through IAPHandler against the billing stand-in and the receipt check on the
    /// server.
    /// </summary>
    [Collection("Engine")]
    public class ShopTests : IDisposable
    {
        private const string GoldPack = "gold_small";

        public void Dispose()
        {
            Data.DataFrameworkSetup.Stop();
        }

        /// <summary>
        /// Every StoreBuyGoods call gets this same answer; a non-null functionError makes the call
        /// report a function error.
        /// </summary>
        private static void ServerAnswers(string json, string functionError = null)
        {
            AmazonLambdaClient.RegisterHandler("test:StoreBuyGoods", r => new InvokeResponse
            {
                Payload = new MemoryStream(Encoding.UTF8.GetBytes(json)),
                FunctionError = functionError
            });
        }

        private static DataFramework StartStore(out IAPHandler store)
        {
            var framework = SocialSetup.Start();
            // The local copy is needed because a lambda cannot capture an out parameter.
            var handler = store = framework.IAPHandler;
            Assert.True(SocialSetup.StepUntil(() => handler.IsInitialized));
            return framework;
        }

        [Fact]
        public void AnUnpaidPurchaseFailsAndGrantsNothing()
        {
            IAPHandler store;
            var framework = StartStore(out store);
            // The server would accept, but with StandInPaid not set the purchase is expected to
            // fail before any goods are granted.
            ServerAnswers("{}");
            int gold = framework.UserData.Consumables.Gold;
            Product failed = null;
            store.PurchaseFailed += p => failed = p;

            store.BuyProductID(GoldPack);

            Assert.True(SocialSetup.StepUntil(() => failed != null));
            Assert.Equal(GoldPack, failed.definition.id);
            Assert.Equal(gold, framework.UserData.Consumables.Gold);
        }

        [Fact]
        public void APaidPurchaseIsValidatedByTheServerAndGrantsItsGoods()
        {
            IAPHandler store;
            var framework = StartStore(out store);
            JsonData sent = null;
            AmazonLambdaClient.RegisterHandler("test:StoreBuyGoods", r =>
            {
                sent = JsonMapper.ToObject(r.Payload);
                return new InvokeResponse { Payload = new MemoryStream(Encoding.UTF8.GetBytes("{}")) };
            });
            UnityPurchasing.StandInPaid = true;
            int gold = framework.UserData.Consumables.Gold;
            GameConfiguration.Product.Goods granted = null;
            store.PurchaseSucceeded += (p, goods) => granted = goods;

            store.BuyProductID(GoldPack);

            Assert.True(SocialSetup.StepUntil(() => granted != null));
            Assert.Equal(GoldPack, sent["receipt"]["productID"].ToString());
            // Gold rises by exactly the granted pack's gold count.
            Assert.Equal(gold + granted.gold.count, framework.UserData.Consumables.Gold);
            Assert.True(framework.UserData.Settings.IsPayer);
        }

        [Fact]
        public void AReceiptTheServerRefusesFailsThePurchase()
        {
            IAPHandler store;
            var framework = StartStore(out store);
            // An error object with FunctionError "Handled" is the refused receipt.
            ServerAnswers("{\"errorType\":\"ReceiptValidationError\",\"errorMessage\":\"invalid\"}", "Handled");
            UnityPurchasing.StandInPaid = true;
            int gold = framework.UserData.Consumables.Gold;
            bool failed = false;
            store.PurchaseFailed += p => failed = true;

            store.BuyProductID(GoldPack);

            Assert.True(SocialSetup.StepUntil(() => failed));
            Assert.Equal(gold, framework.UserData.Consumables.Gold);
            Assert.False(framework.UserData.Settings.IsPayer);
        }

        [Fact]
        public void ABoughtTimedOfferGrantsItsGoodsInTheGiftPopup()
        {
            string save = Path.Combine(Path.GetTempPath(), "belrino-offer-" + Guid.NewGuid().ToString("N"));
            try
            {
                var framework = Screens.PlayerStart.Start(save);
                ServerAnswers("{}");
                UnityPurchasing.StandInPaid = true;
                int gold = framework.UserData.Consumables.Gold;
                // The timed offer as the server's offers configuration delivers it.
                var offers = framework.GameConfig.OffersConfiguration;
                // Loading the timed offer and raising the loaded event makes gold_large the active
                // offer before its popup opens.
                offers.UpdateContent("{\"timedOffer\":{\"productID\":\"gold_large\"}}");
                offers.OnServerConfigrationsLoaded(null, EventArgs.Empty);
                // The expected gold comes from the game configuration's own product, not from a
                // fixed number.
                int offerGold = framework.GameConfig.GameConfiguration.GetProductById("gold_large").goods.gold.count;
                Assert.NotNull(PopupManager.Instance.ShowPU(PopupType.SpecialOffer, OpenFlags.None, new TimedOfferPuData { productId = "gold_large" }));

                Assert.True(Player.Startup.TapWhenThere("SpecialOffer/BuyButton"));

                Assert.True(SocialSetup.StepUntil(() => framework.UserData.Consumables.Gold == gold + offerGold));
                // A GiftEffect present shows that the goods were handed out through the gift
                // popup.
                Assert.NotNull(UnityEngine.Object.FindObjectOfType<GiftEffect>());
            }
            finally
            {
                Directory.Delete(save, true);
            }
        }

        [Fact]
        public void TheStorePageListsItsGoldPacksAndSellsTheExtraHeartSlotOnlyWhenPaid()
        {
            var framework = Screens.PlayerStart.Start(Data.DataFrameworkSetup.NewFolder("store"));
            ServerAnswers("{}");
            Assert.True(Player.Startup.TapWhenThere("playButtonObject"));
            Assert.True(Player.Startup.TapWhenThere("pageStoreButton"));
            var store = UnityEngine.Object.FindObjectOfType<PageStore>();
            // HudTests.Get reads the page's goldItems and heartItems fields; the heart list's last
            // item is the extra heart slot.
            Assert.NotEmpty(((UnityEngine.Component)Screens.HudTests.Get(store, "goldItems")).GetComponentsInChildren<ShopItem>());
            var extraHeart = ((UnityEngine.Component)Screens.HudTests.Get(store, "heartItems")).GetComponentsInChildren<ShopItem>().Last().Button;
            int maxHearts = framework.UserData.Consumables.MaxHearts;

            // Unpaid, the tap is expected to end in the sale result popup with MaxHearts
            // unchanged.
            extraHeart.onClick.Invoke();
            Assert.True(SocialSetup.StepUntil(() => UnityEngine.Object.FindObjectOfType<PopupSaleResult>() != null));
            Assert.Equal(maxHearts, framework.UserData.Consumables.MaxHearts);

            // Paid, the same button is expected to add the first additional heart and raise
            // MaxHearts by one.
            UnityPurchasing.StandInPaid = true;
            extraHeart.onClick.Invoke();

            Assert.True(SocialSetup.StepUntil(() => framework.UserData.Consumables.HasFirstAdditionalHeart));
            Assert.Equal(maxHearts + 1, framework.UserData.Consumables.MaxHearts);
        }
    }
}
