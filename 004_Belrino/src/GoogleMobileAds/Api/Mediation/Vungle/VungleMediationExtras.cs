/*
 * Two Vungle mediation extras subclasses that differ only in the Android builder class name they
 * report: one for interstitial ads and one for rewarded video ads.
 */
using GoogleMobileAds.Api;
using GoogleMobileAds.Api.Mediation;

namespace GoogleMobileAds.Api.Mediation.Vungle
{
    public class VungleInterstitialMediationExtras : VungleMediationExtras
    {
        public override string AndroidMediationExtraBuilderClassName => "com.google.unity.mediation.vungle.VungleUnityInterstitialExtrasBuilder";
    }

    public class VungleRewardedVideoMediationExtras : VungleMediationExtras
    {
        public override string AndroidMediationExtraBuilderClassName => "com.google.unity.mediation.vungle.VungleUnityRewardedVideoExtrasBuilder";
    }
}
