// Stand-in for GoogleMobileAds.Api.InterstitialAd: a load answers on the next frame, a shown ad opens and closes.
using System;
using StandIns;
using UnityEngine.StandIn;

namespace GoogleMobileAds.Api
{
    /// <summary>One interstitial per ad unit id. A load succeeds a frame later (or fails with "No fill"
    /// while <see cref="StandInNoFill"/> is set); Show opens and closes it a frame later.</summary>
    public class InterstitialAd
    {
        /// <summary>Test switch: while true, every load fails with "No fill" (no ad available).</summary>
        public static bool StandInNoFill;

        /// <summary>A reset engine is a fresh process: ads fill again.</summary>
        static InterstitialAd()
        {
            Engine.Resetting += () => StandInNoFill = false;
        }

        readonly string adUnitId;
        bool loaded;
        bool destroyed;

        public InterstitialAd(string adUnitId) { this.adUnitId = adUnitId; }

        /// <summary>The last request LoadAd was given.</summary>
        public AdRequest StandInLastRequest { get; private set; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request)
        {
            StandInLastRequest = request;
            NextFrame.Run(() =>
            {
                if (destroyed) return;
                if (StandInNoFill)
                {
                    if (OnAdFailedToLoad != null) OnAdFailedToLoad(this, new AdFailedToLoadEventArgs { Message = "No fill" });
                    return;
                }
                loaded = true;
                if (OnAdLoaded != null) OnAdLoaded(this, EventArgs.Empty);
            });
        }

        public bool IsLoaded() { return loaded; }

        /// <summary>No mediation adapter serves the stand-in's ads.</summary>
        public string MediationAdapterClassName() { return loaded ? string.Empty : null; }

        public void Show()
        {
            if (!loaded) return;
            loaded = false;
            NextFrame.Run(() =>
            {
                if (OnAdOpening != null) OnAdOpening(this, EventArgs.Empty);
                if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            });
        }

        public void Destroy()
        {
            loaded = false;
            destroyed = true;
        }
    }
}
