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
    /// <summary>Vungle extras (the game's subclasses name the builder).</summary>
    public abstract class VungleMediationExtras : MediationExtras
    {
    }
}

namespace GoogleMobileAds.Api.Mediation.AppLovin
{
    /// <summary>The AppLovin adapter: no network here, so Initialize does nothing.</summary>
    public static class AppLovin
    {
        public static void Initialize() { }
    }
}
