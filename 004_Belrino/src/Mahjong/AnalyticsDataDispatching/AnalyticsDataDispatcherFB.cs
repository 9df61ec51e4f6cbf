/*
 * Forwards game analytics events to Facebook App Events. The constructor subscribes instance
 * handlers to the shared dispatcher. Most handlers log a named event with value 1, with parameters
 * copied from the player progress data. Purchases go through LogPurchase with progress and IAP
 * data merged. Opening the app from a push notification, whether at start or from the background,
 * is handled in one place and logged only when a campaign is present.
 */
using System.Collections.Generic;
using Facebook.Unity;

namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    public class AnalyticsDataDispatcherFB
    {
        /// <summary>
        /// A win on this absolute level logs the tutorial completion event.
        /// </summary>
        private const int TutorialLevelNumber = 18;
        public AnalyticsDataDispatcherFB()
        {
            RegisterOnEvents();
        }

        private static AnalyticsDataDispatcher Analytics => DataFramework.Instance.AnalyticsDataDispatcher;

        private void RegisterOnEvents()
        {
            Analytics.LevelStarted += OnLevelStarted;
            Analytics.LevelWon += OnLevelWon;
            Analytics.HeartAsked += OnAskedHeart;
            Analytics.HeartSent += OnSendHeart;
            Analytics.HeartReceived += OnReceivedHeart;
            Analytics.HeartClaimed += OnClaimedHeart;
            Analytics.ConsumeProductSucceeded += OnConsumeProductSucceeded;
            Analytics.PurchaseCurrencySucceeded += OnPurchaseCurrencySucceeded;
            Analytics.AdOpening += OnAdOpening;
            Analytics.OfferReceived += OnOfferReceived;
            Analytics.EnteredForegroundFromPushNotification += OnEnteredForegroundFromPushNotification;
            Analytics.StartedFromPushNotification += OnStartedFromPushNotification;
        }

        private void OnLevelWon(LevelEventArgs e)
        {
            // Progress events fire only when the won level equals the player's progress level.
            // Winning any other level skips them.
            if (e.LevelData.AbsoluteLevelNumber == e.PlayerProgressData.ProgressAbsoluteLevel)
            {
                FB.LogAppEvent("ProgressNextLevel", 1, GetProgressDict(e));

                var fbParamters = new Dictionary<string, object>()
                {
                    {"fb_level", e.PlayerProgressData.ProgressAbsoluteLevel}
                };
                // AchievedLevel gets no value to sum; the level is passed as fb_level.
                FB.LogAppEvent(AppEventName.AchievedLevel, null, fbParamters);
            }
            // A won level with no absolute number does not count as the tutorial level.
            if (e.LevelData.AbsoluteLevelNumber == TutorialLevelNumber)
            {
                FB.LogAppEvent("fb_mobile_tutorial_completion", null, null);
            }
        }
        
        private void OnLevelStarted(LevelEventArgs e)
        {
            FB.LogAppEvent("LevelStarted", 1, GetProgressDict(e));
        }

        private void OnAskedHeart(GiftingEventArgs e)
        {
            FB.LogAppEvent("AskedHeart", 1, GetProgressDict(e));
        }

        private void OnSendHeart(GiftingEventArgs e)
        {
            FB.LogAppEvent("SendHeart", 1, GetProgressDict(e));
        }

        private void OnReceivedHeart(GiftingEventArgs e)
        {
            FB.LogAppEvent("ReceivedHeart", 1, GetProgressDict(e));
        }
        
        private void OnClaimedHeart(GiftingEventArgs e)
        {
            FB.LogAppEvent("ClaimedHeart", 1, GetProgressDict(e));
        }

        private void OnPurchaseCurrencySucceeded(IAPDataEventArgs e)
        {
            if (!(e.IapData.IsPurchaseRestoration ?? false))
            {
                if (!(e.IapData.IsTestPurchase ?? false))
                {
                    Dictionary<string, object> paramList = new Dictionary<string, object>();
                    // Progress entries are added first, then the IAP entries.
                    paramList.AddAllKVPFrom(GetProgressDict(e));
                    paramList.AddAllKVPFrom(GetDict(e.IapData.DataDict));
                    // ItemPrice must have a value here, since Nullable.Value throws when it is
                    // empty.
                    FB.LogPurchase((float)e.IapData.ItemPrice.Value, e.IapData.Currency, paramList);
                }
            }
        }

        private void OnConsumeProductSucceeded(VirtualGoodsEventArgs e)
        {
            // The item price is the event's value to sum; like a purchase, it must be set.
            FB.LogAppEvent("ConsumeGold", (float)e.VirtualGoodsData.ItemPrice.Value, GetProgressDict(e));
        }

        private void OnAdOpening(AdEventArgs e)
        {
            FB.LogAppEvent("AdOpening", 1, GetProgressDict(e));
        }

        private void OnOfferReceived(OfferEventArgs e)
        {
            // GetProgressDict returns a new dictionary, so adding productId leaves the progress
            // data unchanged. Dictionary.Add throws if the progress data already has a productId
            // key.
            var paramList = GetProgressDict(e);
            paramList.Add("productId", e.OfferData.ProductId);
            FB.LogAppEvent("OfferReceived", 1, paramList);
        }
        
        private void OnEnteredForegroundFromPushNotification(NotificationEventArgs e)
        {
            OnOpenedFromPushNotification(e);
        }
        
        private void OnStartedFromPushNotification(NotificationEventArgs e)
        {
            OnOpenedFromPushNotification(e);
        }

        /// <summary>
        /// Without an fb_push_campaign value nothing is logged.
        /// </summary>
        private void OnOpenedFromPushNotification(NotificationEventArgs e)
        {
            var paramList = new Dictionary<string, object>();
            if (!string.IsNullOrEmpty(e.NotificationData.Fb_push_campaign))
            {
                paramList.Add("fb_push_campaign", e.NotificationData.Fb_push_campaign);
                FB.LogAppEvent("fb_mobile_push_opened", null, paramList);
            }
        }

        private Dictionary<string, object> GetProgressDict(AnalyticsEventArgs e)
        {
            return GetDict(e.PlayerProgressData.DataDict);
        }

        /// <summary>
        /// Copies each entry's RawValue into a new object dictionary under the same key; keys stay
        /// unique because the source is a dictionary.
        /// </summary>
        private Dictionary<string, object> GetDict(Dictionary<string, AnalyticsDataEntry> dict)
        {
            Dictionary<string, object> analyticsDict = new Dictionary<string, object>();
            foreach (KeyValuePair<string, AnalyticsDataEntry> kvp in dict)
            {
                analyticsDict.Add(kvp.Key, kvp.Value.RawValue);
            }
            return analyticsDict;
        }
    }
}
