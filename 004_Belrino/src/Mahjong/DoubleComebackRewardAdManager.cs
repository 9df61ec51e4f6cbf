/*
 * Offers a comeback reward that the player can double by watching a rewarded ad, built on
 * RewardedAdLoadingBehaviour. StartAd stores the completion callback and tracking data, then asks
 * the base to show a comeback video; a shown video grants twice the CurrentProduct goods and marks
 * WatchedAd, while a skipped one, or a start refused with an error, grants the single gift. Both
 * grants fire the comeback-claimed analytics event and open a gift-effect popup whose close runs
 * the stored callback. Loading states polled by the base lock or unlock the button and its
 * overlay, and CurrentProduct must be set before a grant runs.
 */
namespace Belrino.Mahjong
{
    using Belrino.Mahjong.AnalyticsDataDispatching;
    using UnityEngine;
    using UnityEngine.Assertions;

    public class DoubleComebackRewardAdManager : RewardedAdLoadingBehaviour
    {
        [SerializeField]
        private GameObject lockedObject;

        /// <summary>
        /// Raw lock requested by callers; the Locked property also reports locked whenever the ads
        /// configuration disallows free gold.
        /// </summary>
        private bool locked;

        /// <summary>
        /// Last state handed to HandleLoadingChange; the base polls every second, so comparing
        /// against it turns repeated identical reports into no-ops.
        /// </summary>
        private RewardedAdLaodingState lastState;

        private System.Action finishedAction;

        private AnalyticsComebackData trackingData;


        private static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }

        private static VirtualGoodsHandler VGHandler { get { return DataFramework.Instance.VirtualGoodsHandler; } }

        private static bool IsPossible { get { return DataFramework.Instance.GameConfig.AdsConfiguration.IsFreeGoldAllowed; } }

        /// <summary>
        /// The base calls the error callback only for no network or an unavailable ad, and this one
        /// grants the single gift then, so finishedAction still runs through its popup; when the
        /// base refuses silently, because the button is blocked or the ad is still loading, nothing
        /// is granted and finishedAction does not run.
        /// </summary>
        public void StartAd(System.Action finishedAction, AnalyticsComebackData trackingData)
        {
            this.trackingData = trackingData;
            this.finishedAction = finishedAction;
            this.StartAd(RewardedVideoType.ComebackBonus,
                         s => this.GrantRegularGift());
        }

        private void GrantRegularGift()
        {
            // The event goes out with trackingData as the caller filled it; only the doubled path
            // sets WatchedAd.
            DataFramework.Instance.AnalyticsDataDispatcher.FireDailyComebackClaimed(this.trackingData, AnalyticsFireMode.Instant);
            // onClose carries the caller's finishedAction, so the caller continues only after the
            // gift popup closes.
            PopupManager.Instance.ShowPU(PopupType.GiftEffect, OpenFlags.ClearStack | OpenFlags.HideSpinner,
                                         new GiftEffectData {
                                             gift = new GiftData {
                                                 goods = this.CurrentProduct.goods,
                                                 giftType = GiftType.SimpleBox,
                                                 productId = this.CurrentProduct.id
                                             },
                                             trackingType = GoodAquiredTracking.DailyComeback,
                                             onClose = this.finishedAction
                                         });
        }

        public GameConfiguration.Product CurrentProduct
        {
            get;
            set;
        }

        private UserSettings Settings { get { return DataFramework.Instance.UserData.Settings; } }

        public bool Locked
        {
            get
            {
                // Reading ORs in the configuration check, so disallowing free gold locks the
                // button even if locked was last set false.
                return this.locked || !IsPossible;
            }
            set
            {
                // The same check is folded into the stored flag, e.g. setting false while free
                // gold is disallowed stores true and keeps the overlay on.
                this.locked = value || !IsPossible;
                var desiredState = this.locked;
                // The overlay is toggled only when its active state differs, so the repeated polls
                // don't call SetActive each time.
                if (this.lockedObject.activeSelf != desiredState)
                {
                    this.lockedObject.SetActive(desiredState);
                }
            }
        }

        protected override void HandleLoadingChange(RewardedAdLaodingState state)
        {
            if (this.lastState == state)
            {
                return;
            }
            this.lastState = state;

            switch (state)
            {
                case RewardedAdLaodingState.NotAvailable:
                case RewardedAdLaodingState.NoInternet:
                // The base StartAd reports Loading itself just before showing, so the button locks
                // for the length of the ad.
                case RewardedAdLaodingState.Loading:
                    this.Locked = true;
                    break;
                // Loaded is the only state that unlocks, and even then the lock holds while free
                // gold is disallowed.
                case RewardedAdLaodingState.Loaded:
                    this.Locked = false;
                    break;
            }
        }

        protected override void RewardedVideoShown()
        {
            this.GrantDoubleGift();
        }

        public void GrantDoubleGift()
        {
            // The product is the shared configuration's, so the doubled goods are a new set.
            var doubledGoods = new GameConfiguration.Product.Goods();
            // Adding the product's goods twice into the fresh set is what doubles the reward,
            // leaving the configured product untouched.
            doubledGoods.AddGoods(this.CurrentProduct.goods);
            doubledGoods.AddGoods(this.CurrentProduct.goods);
            // Set on the object received in StartAd, so the caller's tracking data reports the ad
            // as watched from here on.
            this.trackingData.WatchedAd = true;
            DataFramework.Instance.AnalyticsDataDispatcher.FireDailyComebackClaimed(this.trackingData, AnalyticsFireMode.Instant);
            PopupManager.Instance.ShowPU(PopupType.GiftEffect, OpenFlags.ClearStack | OpenFlags.HideSpinner,
                                         new GiftEffectData {
                                             gift = new GiftData {
                 goods = doubledGoods,
                 giftType = GiftType.SimpleBox,
                 productId = this.CurrentProduct.id
             },
                                             onClose = this.finishedAction,
                                             trackingType = GoodAquiredTracking.DailyComeback
                                         });
        }

        protected override void RewardedVideoSkipped()
        {
            // A skipped video still pays out the single gift.
            this.GrantRegularGift();
        }

        private void Awake()
        {
            // The Locked setter dereferences lockedObject, so it has to be assigned before the
            // next line runs.
            Assert.IsTrue(this.lockedObject != null, "lockedObject!=null");
            // Starts locked until the base's poll first reports Loaded.
            this.Locked = true;
        }
    }
}
