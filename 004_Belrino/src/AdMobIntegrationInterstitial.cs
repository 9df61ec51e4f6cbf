using System;
using Belrino.Mahjong;
using Belrino.Mahjong.AnalyticsDataDispatching;
using GoogleMobileAds.Api;

namespace Belrino
{
    /// <summary>
    /// The interstitial ad shown after the play and fail popups.
    /// </summary>
    public class AdMobIntegrationInterstitial : AdMobIntegration
    {
        private InterstitialAd interstitial;

        private Action onClosed;

        /// <summary>
        /// Set once an interstitial was shown; auto popups marked for it wait for this.
        /// </summary>
        public static bool HasSeenInterstitial { get; set; }

        public override AdType AdType
        {
            get { return AdType.Interstitial; }
        }

        /// <summary>
        /// Shows the ad when one is loaded; onClosed runs after it closes, or at once when none
        /// could be shown.
        /// </summary>
        public void Show(Action onClosed)
        {
            this.onClosed = onClosed;
            if (!Show())
            {
                this.onClosed = null;
                if (onClosed != null)
                {
                    onClosed();
                }
            }
        }

        protected override void CreateAd()
        {
            interstitial = new InterstitialAd(AdId);
            interstitial.OnAdLoaded += OnAdLoaded;
            interstitial.OnAdFailedToLoad += OnAdFailedToLoad;
            interstitial.OnAdOpening += OnAdOpening;
            interstitial.OnAdClosed += OnAdClosed;
            interstitial.OnAdLeavingApplication += OnAdLeavingApplication;
            interstitial.LoadAd(GenerateAdRequest());
        }

        protected override void DestroyAd()
        {
            if (interstitial != null)
            {
                interstitial.Destroy();
                interstitial = null;
            }
        }

        protected override void StartAd()
        {
            analytics.FireAdShowAttempt(new AnalyticsAdData { AdType = AdType.ToString(), ClassName = cachedMediator }, AnalyticsFireMode.Instant);
            interstitial.Show();
        }

        protected override bool IsLoaded()
        {
            return interstitial != null && interstitial.IsLoaded();
        }

        protected override string GetClassName()
        {
            return IsLoaded() ? (string.IsNullOrEmpty(interstitial.MediationAdapterClassName()) ? "unknown" : interstitial.MediationAdapterClassName()) : null;
        }

        protected override void AfterAdClosed(EventArgs args)
        {
            HasSeenInterstitial = true;
            var closed = onClosed;
            onClosed = null;
            if (closed != null)
            {
                closed();
            }
        }
    }
}
