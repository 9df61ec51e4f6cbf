namespace Belrino.Mahjong
{
    using Belrino.Mahjong.AnalyticsDataDispatching;
    using UnityEngine.Assertions;

    /// <summary>
    /// Free gold for watching rewarded videos, with a bigger reward for an additional watch: the
    /// first video earns the free gold product, each further one (up to the configured count)
    /// adds the additional product. Collecting grants the sum and starts the timeout.
    /// </summary>
    public class FreeGoldAdManager : RewardedAdLoadingBehaviour
    {
        private int watchedCount;

        private static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }

        private static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }

        private static AnalyticsDataDispatcher Analytics { get { return DataFramework.Instance.AnalyticsDataDispatcher; } }

        private static GameConfiguration.UI.FreeGoldAdManager Config { get { return GameConfig.UI.freeGoldAdManager; } }

        public GameConfiguration.Product CurrentProduct { get; private set; }

        public GameConfiguration.Product AdditionalProduct { get; private set; }

        /// <summary>
        /// The free gold button; nothing happens while the timeout runs.
        /// </summary>
        public void OnFreeGoldButtonPressed()
        {
            if (UserData.Settings.FreeGoldTimeoutSecondsLeft > 0)
            {
                return;
            }

            watchedCount = 0;
            Analytics.FireFreeGoldAdTriggered(new AnalyticsFreeGoldAdData { WatchedCount = watchedCount });
            StartAd(RewardedVideoType.FreeGold);
        }

        public void OnAdditionalWatchClicked()
        {
            StartAd(RewardedVideoType.FreeGold);
        }

        public void GrantReward()
        {
            var product = CurrentProduct;
            watchedCount = 0;
            UserData.Settings.SetFreeGoldTimeoutSeconds(Config.timeOutMinutes * 60f);
            PopupManager.Instance.ShowPU(PopupType.GiftEffect, OpenFlags.ClearStack | OpenFlags.HideSpinner, new GiftEffectData
            {
                gift = new GiftData { goods = product.goods, giftType = GiftType.SimpleBox, productId = product.id },
                trackingType = GoodAquiredTracking.FreeGoldAdManager
            });
        }

        protected override void RewardedVideoShown()
        {
            watchedCount++;
            Analytics.FireFreeGoldAdRewarded(new AnalyticsFreeGoldAdData { WatchedCount = watchedCount });
            if (watchedCount == 1)
            {
                CurrentProduct = Copy(Config.freeGoldProductId);
                AdditionalProduct = Copy(Config.firstFreeGoldProductId);
            }
            else
            {
                CurrentProduct.AddGoods(AdditionalProduct.goods);
                AdditionalProduct = Copy(Config.followingFreeGoldProductId);
            }

            if (watchedCount >= Config.maxAdCount)
            {
                GrantReward();
            }
            else
            {
                Analytics.FireFreeGoldAdNextAdOffered(new AnalyticsFreeGoldAdData { WatchedCount = watchedCount });
                if (watchedCount == 1)
                {
                    PopupManager.Instance.ShowPU(PopupType.MoreAds, OpenFlags.None, new PopupMoreAdsData { adManager = this });
                }
            }
        }

        protected override void RewardedVideoSkipped()
        {
            // A skipped additional video keeps what was earned; the popup still offers it.
        }

        /// <summary>
        /// Rewards are summed in a copy, never in the shared configured product.
        /// </summary>
        private static GameConfiguration.Product Copy(string productId)
        {
            var product = GameConfig.GameConfiguration.GetProductById(productId);
            Assert.IsTrue(product != null, "product != null");
            var copy = new GameConfiguration.Product { id = product.id };
            copy.AddGoods(product.goods);
            return copy;
        }
    }
}
