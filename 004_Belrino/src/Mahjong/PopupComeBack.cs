/*
 * The comeback-streak popup: seven day icons whose state comes from the stored claimed-day count,
 * which is kept modulo 7. OnEnable resets the count if the streak has lapsed, lays out past, today
 * and future days, shows either the claim and double buttons or the final gift, builds a skip
 * product priced by the days left and sends the shown analytics event. OnClaim grants today's
 * product through a gift-effect popup and advances the count; OnDouble does the same through a
 * rewarded ad. UpdatePopup must have supplied ComebackPopupData first, because both paths invoke
 * its callbacks.
 */
using I2.Loc;
using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class PopupComeBack : PopupBase
    {
        [SerializeField]
        private ComebackDay[] dayIcons = null;
        [SerializeField]
        private GameObject claimGo = null;
        [SerializeField]
        private GameObject doubleForAdGo = null;
        [SerializeField]
        private DoubleComebackRewardAdManager adLoader = null;
        [SerializeField]
        private GameObject claimGiftGo = null;
        [SerializeField]
        private TMPro.TMP_Text description = null;
        [SerializeField]
        private TMPro.TMP_Text giftGoldAmount = null;
        [SerializeField]
        private TMPro.TMP_Text giftGoldAmountDouble = null;

        private Action finishedAction;
        private Action claimAction;
        private GameConfiguration.Product skipProduct;
        private AnalyticsDataDispatching.AnalyticsComebackData trackingData;

        private static VirtualGoodsHandler VGHandler { get { return DataFramework.Instance.VirtualGoodsHandler; } }

        private int ClaimedCount
        {
            get { return UserData.Settings.CombebackStreakDaysClaimed; }
            // Wraps at 7: storing 7 after the seventh claim gives 0, so the streak starts over.
            set { UserData.Settings.CombebackStreakDaysClaimed = value % 7; }
        }

        protected override void UpdatePopup(PopupDataBase newData)
        {
            finishedAction = ((ComebackPopupData)newData).finishedAction;
            claimAction = ((ComebackPopupData)newData).claimAction;
        }

        private void Awake()
        {
            Assert.IsTrue(dayIcons.Length == 7, "DayIcons.Length == 7");
            Assert.IsTrue(claimGo != null, "claimGo != null");
            Assert.IsTrue(doubleForAdGo != null, "doubleForAdGo != null");
            Assert.IsTrue(adLoader != null, "adLoader != null");
            Assert.IsTrue(claimGiftGo != null, "claimGiftGo != null");
            Assert.IsTrue(description != null, "description != null");
            Assert.IsTrue(giftGoldAmount != null, "giftGoldAmount != null");
            Assert.IsTrue(giftGoldAmountDouble != null, "giftGoldAmountDouble != null");
        }

        private void OnEnable()
        {
            // A negative number of remaining seconds means the streak has lapsed, and the count
            // goes back to the first day.
            bool streakIsActive = UserData.Settings.ComebackStreakSecondsRemaining >= 0;
            if (!streakIsActive) ClaimedCount = 0;

            
            for (int i = 0; i < dayIcons.Length; i++)
            {
                ComebackDay.CombackCoinState state;
                // With ClaimedCount 2, icons 0 and 1 are Past, icon 2 is Today and icons 3 to 6
                // are Future.
                if (i < ClaimedCount) state = ComebackDay.CombackCoinState.Past;
                else if (i == ClaimedCount) state = ComebackDay.CombackCoinState.Today;
                else state = ComebackDay.CombackCoinState.Future;
                dayIcons[i].Init(i, state, GameConfig.GameConfiguration.GetProductById(GameConfig.UI.comebackStreakProducts[i]).goods.gold.count);
            }

            // Index 6 is the seventh day, which shows the gift instead of the claim buttons; with
            // ClaimedCount 4 the description is formatted with 2.
            claimGo.SetActive(ClaimedCount < 6);
            doubleForAdGo.SetActive(ClaimedCount < 6 && !adLoader.Locked);
            claimGiftGo.SetActive(ClaimedCount == 6);
            if (ClaimedCount == 6) description.text = ScriptLocalization.Get("pu_comeback_gift");
            else description.text = string.Format(ScriptLocalization.Get("pu_comeback_description"), 6 - ClaimedCount);

            int dailyGold = GameConfig.GameConfiguration.GetProductById(GameConfig.UI.comebackStreakProducts[ClaimedCount]).goods.gold.count;
            giftGoldAmount.text = dailyGold.ToString();
            giftGoldAmountDouble.text = (2 * dailyGold).ToString();

            GameConfiguration.Product singleSkipProduct = GameConfig.GameConfiguration.GetProductById(GameConfig.UI.skipComebackDayProductId);
            skipProduct = new GameConfiguration.Product();
            // Price scales with the days left, for example ClaimedCount 2 and a single price of 50
            // gold gives 5 × 50 = 250 and an id ending in "x5"; the goods are added only once.
            skipProduct.price.gold = (7 - ClaimedCount) * singleSkipProduct.price.gold;
            skipProduct.AddGoods(singleSkipProduct.goods);
            skipProduct.id = singleSkipProduct.id + "x" + (7 - ClaimedCount);
            // Days are rounded to two decimals: a lapsed streak at -129600 seconds gives 1 + 1.5 =
            // 2.5, and an active one at 43200 seconds gives 0.5.
            trackingData = new AnalyticsDataDispatching.AnalyticsComebackData()
            {
                ReachedGift = streakIsActive && ClaimedCount == 6,
                DaysClaimed = ClaimedCount,
                IsInStreak = streakIsActive,
                DaysSinceLastSeenDay = (streakIsActive ? 0 : 1) + Mathf.Round(Math.Abs(UserData.Settings.ComebackStreakSecondsRemaining) / 60f / 60f / 24f * 100f) / 100f,
            };
            Analytics.FireDailyComebackShown(trackingData, AnalyticsDataDispatching.AnalyticsFireMode.Instant);
        }

        /// <summary>
        /// The day is one-based, but the product is picked by the current ClaimedCount. Day 7
        /// randomizes the goods and uses the BarnOfDreams gift type. The gift popup clears the
        /// popup stack and runs finishedAction when it closes.
        /// </summary>
        private void GrantRegularDayGift(int day)
        {
            GameConfiguration.Product product = GameConfig.GameConfiguration.GetProductById(GameConfig.UI.comebackStreakProducts[ClaimedCount]);
            if (day == 7) product.RandomizeGoods(GameConfig.GameConfiguration, 0);
            Analytics.FireDailyComebackClaimed(trackingData, AnalyticsDataDispatching.AnalyticsFireMode.Instant);
            PopupManager.ShowPU(PopupType.GiftEffect, OpenFlags.ClearStack | OpenFlags.HideSpinner,
                new GiftEffectData()
                {
                    gift = new GiftData()
                    {
                        goods = product.goods,
                        giftType = day == 7 ? GiftType.BarnOfDreams : GiftType.DailyComeback,
                        productId = product.id
                    },
                    trackingType = GoodAquiredTracking.DailyComeback,
                    onClose = finishedAction
                });
        }

        public void OnClaim()
        {
            // Granting runs before the increment, so the product index still matches today.
            GrantRegularDayGift(ClaimedCount + 1);
            ClaimedCount++;
            claimAction.Invoke();
        }

        public void OnDouble()
        {
            // The ad needs the product set before it starts; the count only advances inside the
            // ad's completion callback, after both callbacks run.
            adLoader.CurrentProduct = GameConfig.GameConfiguration.GetProductById(GameConfig.UI.comebackStreakProducts[ClaimedCount]);
            adLoader.StartAd(() =>
            {
                claimAction.Invoke();
                finishedAction.Invoke();
                ClaimedCount++;
            }, trackingData);
        }
    }
}
