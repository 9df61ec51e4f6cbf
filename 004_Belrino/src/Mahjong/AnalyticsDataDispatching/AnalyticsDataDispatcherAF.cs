/*
 * Mirrors selected game analytics events to AppsFlyer. The constructor sets the dev key, the debug
 * flag and the app identifier, then initialises the SDK with the name of the callbacks object's
 * GameObject. After that it subscribes static handlers to events of the shared
 * AnalyticsDataDispatcher from DataFramework. Each handler builds a string dictionary from the
 * event args, adding only values that are present, and calls trackRichEvent. Each construction
 * adds another subscription of the same static handlers.
 */
using System.Collections.Generic;
using Belrino.Extension;
using UnityEngine;

namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    public class AnalyticsDataDispatcherAF
    {
        private const string AppleAppID = "1217925171";

        /// <summary>
        /// DataFramework.Instance must already hold its dispatcher, because RegisterOnEvents reads
        /// it right after the SDK is initialised.
        /// </summary>
        public AnalyticsDataDispatcherAF(
            string appsFlyerDevKey,
            AppsFlyerTrackerCallbacks appsFlyerTrackerCallbacks
        )
        {
            AppsFlyer.setAppsFlyerKey(appsFlyerDevKey);
            AppsFlyer.setIsDebug(Debug.isDebugBuild);
            // The app's bundle identifier from Unity is passed as the app ID.
            AppsFlyer.setAppID(Application.identifier);
            AppsFlyer.init(
                appsFlyerDevKey,
                appsFlyerTrackerCallbacks.gameObject.name
            );
            RegisterOnEvents();
        }

        /// <summary>
        /// Resolved through DataFramework on every access rather than cached.
        /// </summary>
        private static AnalyticsDataDispatcher Analytics => DataFramework.Instance.AnalyticsDataDispatcher;

        /// <summary>
        /// Winning one of these absolute levels adds an extra ReachedLevel_N event.
        /// </summary>
        private static readonly int[] SpecialAbsoluteLevelNumbers = {18, 21, 41, 61};

        private static void RegisterOnEvents()
        {
            Analytics.LevelStarted += OnLevelStarted;
            Analytics.LevelWon += OnLevelWon;
            Analytics.PurchaseCurrencyAttempting += OnPurchaseCurrencyAttempting;
            Analytics.PurchaseCurrencySucceeded += OnPurchaseCurrencySucceeded;
            Analytics.AppRated += OnAppRated;
            Analytics.ConsumeProductSucceeded += OnConsumeProductSucceeded;
            Analytics.FBFriendsInvited += OnFBFriendsInvited;
            Analytics.ThirdPartyLoginSucceeded += OnThirdPartyLoginSucceeded;
            Analytics.AdShowAttempt += OnAdShowAttempt;

        }

        /// <summary>
        /// The ad-viewed event is always sent; af_ad_format is included only when the ad type is
        /// non-empty.
        /// </summary>
        private static void OnAdShowAttempt(AdEventArgs e)
        {
            var eventValues = new Dictionary<string, string>();
            if (!e.AnalyticsAdData.AdType.IsNullOrEmpty())
            {
                eventValues["af_ad_format"] = e.AnalyticsAdData.AdType;
            }

            AppsFlyer.trackRichEvent("af_ad_viewed", eventValues);
        }

        private static void OnLevelStarted(LevelEventArgs e)
        {
            var eventValues = new Dictionary<string, string>();
            if (e.LevelData.AbsoluteLevelNumber.HasValue)
            {
                // Interpolating the nullable number gives its plain value, such as "42".
                eventValues[AFInAppEvents.LEVEL] = $"{e.LevelData.AbsoluteLevelNumber}";
            }
            AppsFlyer.trackRichEvent("level_started", eventValues);
        }

        private static void OnLevelWon(LevelEventArgs e)
        {
            var eventValues = new Dictionary<string, string>();
            if (e.LevelData.AbsoluteLevelNumber.HasValue)
            {
                eventValues[AFInAppEvents.LEVEL] = $"{e.LevelData.AbsoluteLevelNumber}";
            }
            if (e.LevelData.Score.HasValue)
            {
                eventValues[AFInAppEvents.SCORE] = $"{e.LevelData.Score}";
            }
            // The level-achieved event is sent for every win, even when the level number and score
            // are missing.
            AppsFlyer.trackRichEvent(AFInAppEvents.LEVEL_ACHIEVED, eventValues);
            
            if (e.LevelData.AbsoluteLevelNumber.HasValue)
            {
                // A win on absolute level 21, for example, also sends "ReachedLevel_21" with no
                // parameters.
                foreach (int levelNum in SpecialAbsoluteLevelNumbers)
                {
                    if (e.LevelData.AbsoluteLevelNumber.Value == levelNum)
                    {
                        AppsFlyer.trackRichEvent($"ReachedLevel_{levelNum}", new Dictionary<string,string>());
                    }
                }
            }

        }

        private static void OnPurchaseCurrencyAttempting(IAPDataEventArgs e)
        {
            var eventValues = new Dictionary<string, string>();
            if (!e.IapData.ProductId.IsNullOrEmpty())
            {
                eventValues[AFInAppEvents.CONTENT_ID] = e.IapData.ProductId;
            }
            if (!e.IapData.Currency.IsNullOrEmpty())
            {
                eventValues[AFInAppEvents.CURRENCY] = e.IapData.Currency;
            }
            if (e.IapData.Quantity.HasValue)
            {
                eventValues[AFInAppEvents.QUANTITY] = $"{e.IapData.Quantity}";
            }
            AppsFlyer.trackRichEvent(AFInAppEvents.INITIATED_CHECKOUT, eventValues);
        }

        private static void OnPurchaseCurrencySucceeded(IAPDataEventArgs e)
        {
            // Restored and test purchases are not reported; a null flag counts as false.
            if (!(e.IapData.IsPurchaseRestoration ?? false))
            {
                if (!(e.IapData.IsTestPurchase ?? false))
                {
                    var eventValues = new Dictionary<string, string>();
                    if (!e.IapData.ProductId.IsNullOrEmpty())
                    {
                        eventValues[AFInAppEvents.CONTENT_ID] = e.IapData.ProductId;
                    }
                    if (!e.IapData.TransactionId.IsNullOrEmpty())
                    {
                        eventValues[AFInAppEvents.RECEIPT_ID] = e.IapData.TransactionId;
                    }
                    if (e.IapData.Quantity.HasValue)
                    {
                        eventValues[AFInAppEvents.QUANTITY] = $"{e.IapData.Quantity}";
                    }
                    // Revenue is net profit in euros, so the currency is fixed to EUR instead of
                    // the purchase currency. Both keys are added only when the net profit is
                    // known.
                    if (e.IapData.NetProfitEuro.HasValue)
                    {
                        eventValues[AFInAppEvents.REVENUE] = $"{e.IapData.NetProfitEuro}";
                        eventValues[AFInAppEvents.CURRENCY] = "EUR";
                    }
                    AppsFlyer.trackRichEvent(AFInAppEvents.PURCHASE, eventValues);

                    // FirstPurchase depends on the payer flag in user settings as it stands when
                    // this handler runs.
                    if(!DataFramework.Instance.UserData.Settings.IsPayer)
                        AppsFlyer.trackRichEvent("FirstPurchase", new Dictionary<string, string>());
                }
            }
        }

        private static void OnAppRated(AnalyticsEventArgs e)
        {
            // The rate event carries no parameters.
            var eventValues = new Dictionary<string, string>();
            // ReSharper disable once UseObjectOrCollectionInitializer
            AppsFlyer.trackRichEvent(AFInAppEvents.RATE, eventValues);
        }

        private static void OnConsumeProductSucceeded(VirtualGoodsEventArgs e)
        {
            var eventValues = new Dictionary<string, string>();
            if (!e.VirtualGoodsData.ProductId.IsNullOrEmpty())
            {
                eventValues[AFInAppEvents.CONTENT_ID] = e.VirtualGoodsData.ProductId;
            }
            AppsFlyer.trackRichEvent("af_spent_credits", eventValues);
        }

        private static void OnFBFriendsInvited(FriendInviteEventArgs e)
        {
            var eventValues = new Dictionary<string, string>();
            // ReSharper disable once UseObjectOrCollectionInitializer
            AppsFlyer.trackRichEvent(AFInAppEvents.INVITE, eventValues);
        }

        private static void OnThirdPartyLoginSucceeded(LoginEventArgs e)
        {
            // Only Facebook logins are tracked, compared by the enum member's name.
            if (e.LoginData.ThirdPartyLoginType.Equals(ThirdPartyLoginTypes.Facebook.ToString()))
            {
                var eventValues = new Dictionary<string, string>();
                // ReSharper disable once UseObjectOrCollectionInitializer
                AppsFlyer.trackRichEvent(AFInAppEvents.LOGIN, eventValues);
            }
        }
    }
}
