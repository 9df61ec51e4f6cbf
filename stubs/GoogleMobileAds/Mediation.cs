// Stand-in for GoogleMobileAds.Api.Mediation: MediationExtras, Vungle.VungleMediationExtras and AppLovin.AppLovin.
namespace GoogleMobileAds.Api.Mediation
{
    /// <summary>Extras handed to a mediation adapter; each kind names its Android builder class.</summary>
    public abstract class MediationExtras
    {
        public abstract string AndroidMediationExtraBuilderClassName { get; }
    }
}

namespace GoogleMobileAds.Api.Mediation.Vungle
{
    /// <summary>Vungle extras: the placements it may serve (the game's subclasses name the builder).</summary>
    public abstract class VungleMediationExtras : MediationExtras
    {
        public string[] AllPlacements { get; private set; }

        public void SetAllPlacements(string[] placements) { AllPlacements = placements; }
    }
}

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
    /// <summary>The AppLovin adapter: no network here, so Initialize only notes that it was called.</summary>
    public static class AppLovin
    {
        public static bool StandInInitialized { get; private set; }

        public static void Initialize() { StandInInitialized = true; }
    }
}
