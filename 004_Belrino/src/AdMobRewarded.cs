/*
 * Wraps the Google Mobile Ads rewarded video singleton as a rewarded-ad integration. CreateAd
 * loads through RewardBasedVideoAd.Instance, and Start wires that instance's events to the
 * lifecycle handlers. StartAd logs a show attempt to analytics before showing the ad. Only the
 * reward callback is handled in this class, on the main-thread dispatcher.
 */
using Belrino.Mahjong;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using GoogleMobileAds.Api;
using UnityEngine.Assertions;

namespace Belrino
{
    public class AdMobRewarded : RewardedIntegration
    {
        /// <summary>
        /// The SDK exposes one shared instance, so the loaded state lives in the SDK, not in this
        /// object.
        /// </summary>
        private static RewardBasedVideoAd RewardedVideoAdInstance
        {
            get { return RewardBasedVideoAd.Instance; }
        }

        protected override void CreateAd()
        {
            Assert.IsTrue(AdState == AdState.NotLoaded, "AdState == AdState.NotLoaded (Value:" + AdState + ")");
            Assert.IsTrue(!IsLoaded(), "!IsLoaded()");

            AdRequest request = GenerateAdRequest();

            RewardedVideoAdInstance.LoadAd(request, AdId);
        }

        protected override bool IsLoaded()
        {
            return RewardedVideoAdInstance.IsLoaded();
        }

        protected override string GetClassName()
        {
            // Returns null when nothing is loaded; otherwise it returns the mediation adapter's
            // class name, or "unknown" when the SDK returns a null or empty name.
            return IsLoaded() ? string.IsNullOrEmpty(RewardedVideoAdInstance.MediationAdapterClassName()) ? "unknown" : RewardedVideoAdInstance.MediationAdapterClassName() : null;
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
            
            RewardedVideoAdInstance.Show();
        }

        protected override void Start()
        {
            base.Start();
            
            // Apart from OnAdRewarded, these handlers are inherited and are attached to the SDK
            // events directly.
            RewardedVideoAdInstance.OnAdLoaded += OnAdLoaded;
            RewardedVideoAdInstance.OnAdFailedToLoad += OnAdFailedToLoad;
            RewardedVideoAdInstance.OnAdOpening += OnAdOpening;
            RewardedVideoAdInstance.OnAdStarted += OnAdStarted;
            RewardedVideoAdInstance.OnAdRewarded += OnAdRewarded;
            RewardedVideoAdInstance.OnAdClosed += OnAdClosed;
            RewardedVideoAdInstance.OnAdLeavingApplication += OnAdLeavingApplication;
            
            DataFramework.Instance.GoogleBackButtonManager.RegisterListener(this, BackButtonListener.AdmobRewarded);
        }
        
        private void OnAdRewarded(object sender, Reward e)
        {
            // Deferred to the main-thread dispatcher. The state must be Started or Opening before
            // it becomes Rewarded, and the reward's type and amount are only logged.
            mainThreadDispatcher.Enqueue(() =>
            {
                Assert.IsTrue(AdState == AdState.Started || AdState == AdState.Opening, "AdState == AdState.Started  || AdState == AdState.Opening (Value:" + AdState + ", AdType: " + AdType + ")");
                AdState = AdState.Rewarded;
                Debug.Log(string.Format("{0}: {1} with {2}: {3}", "AdMob::OnAdRewarded", sender, e.Type, e.Amount));

                var analyticsAdData = new AnalyticsAdData
                {
                    AdType = AdType.ToString(),
                    ClassName = cachedMediator
                };
                analytics.FireAdRewarded(analyticsAdData, AnalyticsFireMode.Instant);
            });
        }
    }
}
