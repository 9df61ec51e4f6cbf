// Stand-in for AdColony (Ads, AppOptions, AdOptions, Zone, InterstitialAd): answers on the next frame through the static events, a shown ad plays through to its reward.
using System;
using System.Collections.Generic;
using StandIns;
using UnityEngine.StandIn;

namespace AdColony
{
    public class AppOptions { }

    public class AdOptions { }

    public class Zone
    {
        public string Identifier { get; private set; }

        public Zone(string identifier) { Identifier = identifier; }
    }

    public class InterstitialAd
    {
        public string ZoneId { get; private set; }
        public bool Expired { get; private set; }

        public InterstitialAd(string zoneId) { ZoneId = zoneId; }
    }

    /// <summary>No ad network is here: Configure completes with one zone per id a frame later, a request
    /// fills a frame later (or fails while <see cref="StandInNoFill"/> is set), ShowAd opens, rewards and closes the ad.</summary>
    public static class Ads
    {
        /// <summary>Test switch: while true, every interstitial request fails (no ad available).</summary>
        public static bool StandInNoFill;

        /// <summary>The app id and zone ids Configure was last given.</summary>
        public static string StandInAppId { get; private set; }
        public static string[] StandInZoneIds { get; private set; }

        /// <summary>A reset engine is a fresh process: the static events lose their listeners, ads fill again.</summary>
        static Ads()
        {
            Engine.Resetting += () =>
            {
                StandInNoFill = false;
                OnConfigurationCompleted = null;
                OnRequestInterstitial = null;
                OnRequestInterstitialFailedWithZone = null;
                OnOpened = null;
                OnClosed = null;
                OnExpiring = null;
                OnLeftApplication = null;
                OnRewardGranted = null;
                OnCustomMessageReceived = null;
            };
        }

        public static event Action<List<Zone>> OnConfigurationCompleted;
        public static event Action<InterstitialAd> OnRequestInterstitial;
        public static event Action<string> OnRequestInterstitialFailedWithZone;
        public static event Action<InterstitialAd> OnOpened;
        public static event Action<InterstitialAd> OnClosed;
        public static event Action<InterstitialAd> OnExpiring;
        public static event Action<InterstitialAd> OnLeftApplication;
        public static event Action<string, bool, string, int> OnRewardGranted;
        public static event Action<string, string> OnCustomMessageReceived;

        public static void Configure(string appId, AppOptions appOptions, params string[] zoneIds)
        {
            StandInAppId = appId;
            StandInZoneIds = zoneIds;
            NextFrame.Run(() =>
            {
                var zones = new List<Zone>();
                foreach (var zoneId in zoneIds) zones.Add(new Zone(zoneId));
                if (OnConfigurationCompleted != null) OnConfigurationCompleted(zones);
            });
        }

        public static void RequestInterstitialAd(string zoneId, AdOptions adOptions)
        {
            NextFrame.Run(() =>
            {
                if (StandInNoFill)
                {
                    if (OnRequestInterstitialFailedWithZone != null) OnRequestInterstitialFailedWithZone(zoneId);
                    return;
                }
                if (OnRequestInterstitial != null) OnRequestInterstitial(new InterstitialAd(zoneId));
            });
        }

        public static void ShowAd(InterstitialAd ad)
        {
            NextFrame.Run(() =>
            {
                if (OnOpened != null) OnOpened(ad);
                if (OnRewardGranted != null) OnRewardGranted(ad.ZoneId, true, "reward", 1);
                if (OnClosed != null) OnClosed(ad);
            });
        }
    }
}
