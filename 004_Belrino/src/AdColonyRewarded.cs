/*
 * Wraps the AdColony SDK as a rewarded-ad integration. The first Cache call only configures the
 * SDK with the app and zone ids. Once the configuration callback sets inited, later Cache calls
 * use the base flow, which requests an ad through CreateAd. SDK callbacks arrive through static
 * Ads events that are subscribed in Start and removed in OnDestroy, and each handler passes them
 * on to the inherited lifecycle handlers.
 */
using System.Collections.Generic;
using AdColony;
using Belrino.Mahjong;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Assertions;

namespace Belrino
{
    public class AdColonyRewarded : RewardedIntegration
    {
        /// <summary>
        /// Set only by OnInitialized; until then Cache configures the SDK instead of loading an ad.
        /// </summary>
        private bool inited;

        /// <summary>
        /// Holds the ad object from the SDK's request callback; null means nothing is loaded, and
        /// IsLoaded also treats an expired ad as not loaded.
        /// </summary>
        private AdColony.InterstitialAd ad;

        private string AppId
        {
            get { return gameConfig.AdsConfiguration.GetAppId(AdNetworkType.AdColony); }
        }

        protected override string AdId
        {
            get { return gameConfig.AdsConfiguration.GetAdId(AdNetworkType.AdColony, AdType); }
        }

        protected override void Cache()
        {
            // Configuring does not load anything, so an ad is only requested by a Cache call made
            // after configuration has completed.
            if (inited)
            {
                base.Cache();
                return;
            }

            // Without both ids there is nothing to configure, so the call returns and inited stays
            // false.
            if (string.IsNullOrEmpty(AppId) || string.IsNullOrEmpty(AdId))
            {
                return;
            }

            Ads.Configure(AppId, new AppOptions(), new string[]{AdId});
        }

        protected override void CreateAd()
        {
            Assert.IsTrue(AdState == AdState.NotLoaded, "AdState == AdState.NotLoaded (Value:" + AdState + ")");
            Assert.IsTrue(!IsLoaded(), "!IsLoaded()");

            DestroyAd();

            Ads.RequestInterstitialAd(AdId, null);
        }

        protected override bool IsLoaded()
        {
            return ad != null && !ad.Expired;
        }

        protected override string GetClassName()
        {
            return typeof(Ads).Name;
        }

        protected override void StartAd()
        {
            var analyticsAdData = new AnalyticsAdData
            {
                AdType = AdType.ToString(),
                AdRewardType = ShownRewardedVideoType.ToString(),
                ClassName = cachedMediator
            };

            analytics.FireAdShowAttempt(analyticsAdData, AnalyticsFireMode.Instant);

            Ads.ShowAd(ad);
        }

        protected override void Start()
        {
            base.Start();

            // Removing each handler before adding it leaves exactly one subscription of this
            // instance's handler, even if this code runs more than once.
            Ads.OnConfigurationCompleted -= OnInitialized;
            Ads.OnConfigurationCompleted += OnInitialized;

            Ads.OnRequestInterstitial -= OnAdLoaded;
            Ads.OnRequestInterstitial += OnAdLoaded;

            Ads.OnRequestInterstitialFailedWithZone -= OnAdFailedToLoadWithZone;
            Ads.OnRequestInterstitialFailedWithZone += OnAdFailedToLoadWithZone;

            Ads.OnOpened -= OnOpened;
            Ads.OnOpened += OnOpened;

            Ads.OnClosed -= OnClosed;
            Ads.OnClosed += OnClosed;

            Ads.OnExpiring -= OnExpired;
            Ads.OnExpiring += OnExpired;

            Ads.OnLeftApplication -= OnLeftApplication;
            Ads.OnLeftApplication += OnLeftApplication;

            Ads.OnRewardGranted -= OnAdRewarded;
            Ads.OnRewardGranted += OnAdRewarded;

            Ads.OnCustomMessageReceived -= OnCustomMessage;
            Ads.OnCustomMessageReceived += OnCustomMessage;

            DataFramework.Instance.GoogleBackButtonManager.RegisterListener(this, BackButtonListener.AdmobRewarded);
        }

        protected override void DestroyAd()
        {
            ad = null;
        }

        private void OnDestroy()
        {
            // The events are static and outlive this component, so every handler is removed here
            // to stop callbacks reaching a destroyed object.
            Ads.OnConfigurationCompleted -= OnInitialized;
            Ads.OnRequestInterstitial -= OnAdLoaded;
            Ads.OnRequestInterstitialFailedWithZone -= OnAdFailedToLoadWithZone;
            Ads.OnOpened -= OnOpened;
            Ads.OnClosed -= OnClosed;
            Ads.OnExpiring -= OnExpired;
            Ads.OnLeftApplication -= OnLeftApplication;
            Ads.OnRewardGranted -= OnAdRewarded;
            Ads.OnCustomMessageReceived -= OnCustomMessage;
        }

        private void OnInitialized(List<Zone> zones)
        {
            inited = true;
        }

        private void OnAdLoaded(AdColony.InterstitialAd interstitialAd)
        {
            ad = interstitialAd;
            // Stores the ad first so IsLoaded is already true when the inherited two-argument
            // OnAdLoaded handles the load.
            OnAdLoaded(this, new ZoneEventArgs {ZoneId = interstitialAd.ZoneId});
        }

        private void OnAdFailedToLoadWithZone(string zoneId)
        {
            // The zone id is not used; every failed request is reported to the base as "No fill".
            base.OnAdFailedToLoad(this, new AdFailedToLoadEventArgs{Message = "No fill"});
        }

        private void OnOpened(AdColony.InterstitialAd interstitialAd)
        {
            // The SDK has a single open callback, so it drives both the opening and started steps,
            // in that order.
            OnAdOpening(this, new ZoneEventArgs {ZoneId = interstitialAd.ZoneId});
            OnAdStarted(this, new ZoneEventArgs {ZoneId = interstitialAd.ZoneId});
        }

        private void OnClosed(AdColony.InterstitialAd interstitialAd)
        {
            OnAdClosed(this, new ZoneEventArgs {ZoneId = interstitialAd.ZoneId});
        }

        private void OnExpired(AdColony.InterstitialAd interstitialAd)
        {
            // An expired ad cannot be shown, so the reference is dropped and Cache runs again to
            // get a fresh one.
            ad = null;
            Cache();
        }

        private void OnLeftApplication(AdColony.InterstitialAd interstitialAd)
        {
            OnAdLeavingApplication(this, new ZoneEventArgs {ZoneId = interstitialAd.ZoneId});
        }

        private void OnCustomMessage(string type, string log)
        {
            mainThreadDispatcher.Enqueue(() => { Debug.Log(type + ": " + log); });
        }
        
        private void OnAdRewarded(string zoneId, bool success, string type, int amount)
        {
            // Deferred to the main-thread dispatcher. The reward is accepted only while the state
            // is Started or Opening; the state then becomes Rewarded and the reward is sent to
            // analytics. The success flag, type and amount only reach the log line.
            mainThreadDispatcher.Enqueue(() =>
            {
                Assert.IsTrue(AdState == AdState.Started || AdState == AdState.Opening, "AdState == AdState.Started  || AdState == AdState.Opening (Value:" + AdState + ", AdType: " + AdType + ")");
                AdState = AdState.Rewarded;
                Debug.Log(string.Format("{0}: {1} with {2}: {3}", "AdMob::OnAdRewarded", this, type, amount));

                var analyticsAdData = new AnalyticsAdData
                {
                    AdType = AdType.ToString(),
                    ClassName = cachedMediator
                };
                analytics.FireAdRewarded(analyticsAdData, AnalyticsFireMode.Instant);
            });
        }

        /// <summary>
        /// Carries the zone id from SDK callbacks into the inherited lifecycle handlers.
        /// </summary>
        public class ZoneEventArgs : System.EventArgs
        {
            public string ZoneId { get; set; }
        }
    }
}
