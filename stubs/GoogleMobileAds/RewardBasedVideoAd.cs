// Stand-in for GoogleMobileAds.Api.RewardBasedVideoAd / Reward / AdFailedToLoadEventArgs: a load answers on the next frame, a shown ad plays through to its reward.
using System;
using StandIns;
using UnityEngine.StandIn;

namespace GoogleMobileAds.Api
{
    public class Reward : EventArgs
    {
        public string Type { get; set; }
        public double Amount { get; set; }
    }

    public class AdFailedToLoadEventArgs : EventArgs
    {
        public string Message { get; set; }
    }

    /// <summary>The one shared rewarded video. No ad network is here: a load succeeds a frame later
    /// (or fails with "No fill" while <see cref="StandInNoFill"/> is set), Show opens, starts, rewards and closes it.</summary>
    public class RewardBasedVideoAd
    {
        static RewardBasedVideoAd instance = new RewardBasedVideoAd();

        /// <summary>Test switch: while true, every load fails with "No fill" (no ad available).</summary>
        public static bool StandInNoFill;

        bool loaded;

        /// <summary>A reset engine is a fresh process: a new shared ad, nothing loaded, no listeners, ads fill again.</summary>
        static RewardBasedVideoAd()
        {
            Engine.Resetting += () =>
            {
                instance = new RewardBasedVideoAd();
                StandInNoFill = false;
            };
        }

        public static RewardBasedVideoAd Instance { get { return instance; } }

        /// <summary>The last request LoadAd was given.</summary>
        public AdRequest StandInLastRequest { get; private set; }

        public event EventHandler<EventArgs> OnAdLoaded;
        public event EventHandler<AdFailedToLoadEventArgs> OnAdFailedToLoad;
        public event EventHandler<EventArgs> OnAdOpening;
        public event EventHandler<EventArgs> OnAdStarted;
        public event EventHandler<Reward> OnAdRewarded;
        public event EventHandler<EventArgs> OnAdClosed;
        public event EventHandler<EventArgs> OnAdLeavingApplication;

        public void LoadAd(AdRequest request, string adUnitId)
        {
            StandInLastRequest = request;
            NextFrame.Run(() =>
            {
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
                if (OnAdStarted != null) OnAdStarted(this, EventArgs.Empty);
                if (OnAdRewarded != null) OnAdRewarded(this, new Reward { Type = "reward", Amount = 1 });
                if (OnAdClosed != null) OnAdClosed(this, EventArgs.Empty);
            });
        }
    }
}
