/*
 * Exposes ad-network settings from a server-side JSON configuration, held by the base class in
 * `configuration`. Each outer public method returns an empty result while no configuration is
 * loaded and otherwise forwards to AdsConfigurationWrapper. The wrapper picks a network object by
 * AdNetworkType, then asks it for an app id, a single ad id or an id array for an AdType. Network
 * objects implement INetworkWrapper: SingleIdNetworkWrapper keeps one id per placement and wraps
 * it in an array, while VungleWrapper keeps arrays and uses the first entry as the single id. A
 * missing network object, None or an unknown enum value falls back to an empty string or an empty
 * array.
 */
using System;
using System.Linq;
using UnityEngine;

namespace Belrino.Mahjong
{
    /// <summary>
    /// In-game access give access to properties configured in json-configuration onto the server.
    /// </summary>
    public class AdsConfiguration : BaseConfiguration<AdsConfiguration.AdsConfigurationWrapper>
    {
        public interface INetworkWrapper
        {
            string GetAppId();
            string GetAdId(AdType placementType);
            string[] GetAdIds(AdType placementType);
        }

        /// <summary>
        /// Root configuration object. A null admob or adcolony entry makes every lookup for that
        /// network return empty rather than throw.
        /// </summary>
        public class AdsConfigurationWrapper
        {
            public string version;
            public AdMobWrapper admob;
            public AdColonyWrapper adcolony;

            public bool freeHeartAllowed;
            public bool freeGoldAllowed;

            /// <summary>
            /// The None, missing-network and unknown-value branches all return string.Empty; only
            /// an unknown value is logged as an error.
            /// </summary>
            public string GetAppId(AdNetworkType networkType)
            {
                switch (networkType)
                {
                    case AdNetworkType.None:
                        return string.Empty;
                    case AdNetworkType.AdMob:
                        return admob != null ? admob.GetAppId() : string.Empty;
                    case AdNetworkType.AdColony:
                        return adcolony != null ? adcolony.GetAppId() : string.Empty;
                    default:
                        Debug.LogError(string.Format("AdsConfigurationWrapper::GetAppId() networkType {0} is not known.", networkType));
                        return string.Empty;
                }
            }

            public string GetAdId(AdNetworkType networkType, AdType placementType)
            {
                switch (networkType)
                {
                    case AdNetworkType.None:
                        return string.Empty;
                    case AdNetworkType.AdMob:
                        return admob != null ? admob.GetAdId(placementType) : string.Empty;
                    case AdNetworkType.AdColony:
                        return adcolony != null ? adcolony.GetAdId(placementType) : string.Empty;
                    default:
                        Debug.LogError(string.Format("AdsConfigurationWrapper::GetAdId() networkType {0} is not known.", networkType));
                        return string.Empty;
                }
            }

            /// <summary>
            /// True when at least one network has a non-empty rewarded-video id.
            /// </summary>
            public bool HasAnyRewardedAdId()
            {
                // Every AdNetworkType value is checked, including None, which always yields empty.
                // For example, with admob null and adcolony.rewardedVideo set to a non-empty id,
                // the AdColony check succeeds and Any returns true.
                var networkTypes = ((AdNetworkType[])Enum.GetValues(typeof(AdNetworkType))).ToList();
                return networkTypes.Any(g =>
                {
                    return !string.IsNullOrEmpty(GetAdId(g, AdType.RewardedVideo));
                });
            }

            /// <summary>
            /// Mirrors GetAdId, but every fallback returns a new empty array instead of null.
            /// </summary>
            public string[] GetAdIds(AdNetworkType networkType, AdType placementType)
            {
                switch (networkType)
                {
                    case AdNetworkType.None:
                        return new string[0];
                    case AdNetworkType.AdMob:
                        return admob != null ? admob.GetAdIds(placementType) : new string[0];
                    case AdNetworkType.AdColony:
                        return adcolony != null ? adcolony.GetAdIds(placementType) : new string[0];
                    default:
                        Debug.LogError(string.Format("AdsConfigurationWrapper::GetAdIds() networkType {0} is not known.", networkType));
                        return new string[0];
                }
            }
        }

        /// <summary>
        /// Inherits the base GetAppId, so its app id is always string.Empty.
        /// </summary>
        public class AdMobWrapper : SingleIdNetworkWrapper { }

        /// <summary>
        /// The only network type here whose app id comes from the configuration.
        /// </summary>
        public class AdColonyWrapper : SingleIdNetworkWrapper
        {
            public string appId;

            public override string GetAppId()
            {
                return appId;
            }
        }

        /// <summary>
        /// Base for networks with one id per placement type.
        /// </summary>
        public abstract class SingleIdNetworkWrapper : INetworkWrapper
        {
            public string interstitial;
            public string rewardedVideo;

            public virtual string GetAppId()
            {
                return string.Empty;
            }

            public string GetAdId(AdType placementType)
            {
                switch (placementType)
                {
                    case AdType.None:
                        return string.Empty;
                    case AdType.Interstitial:
                        // Returns the field as stored, so an unset field gives null here. GetAdIds
                        // treats null and empty alike.
                        return interstitial;
                    case AdType.RewardedVideo:
                        return rewardedVideo;
                    default:
                        Debug.LogError(string.Format("SingleAdIdWrapper::GetAdId() placementType {0} is not known.", placementType));
                        return string.Empty;
                }
            }

            public string[] GetAdIds(AdType placementType)
            {
                string id = GetAdId(placementType);
                // An empty or null id gives an empty array, and any other id gives a one-element
                // array.
                return string.IsNullOrEmpty(id) ? new string[0] : new string[] { id };
            }
        }

        /// <summary>
        /// Holds several ids per placement and has no app id.
        /// </summary>
        public class VungleWrapper : INetworkWrapper
        {
            public string[] interstitial;
            public string[] rewardedVideo;

            public string GetAppId()
            {
                return string.Empty;
            }

            public string GetAdId(AdType placementType)
            {
                string[] ids = GetAdIds(placementType);
                // Uses the first configured id. A null or empty array gives string.Empty.
                return ids == null || ids.Length == 0 ? string.Empty : ids[0];
            }

            public string[] GetAdIds(AdType placementType)
            {
                switch (placementType)
                {
                    case AdType.None:
                        return new string[0];
                    case AdType.Interstitial:
                        // Returns the field as stored, so an unset field gives null here rather
                        // than an empty array.
                        return interstitial;
                    case AdType.RewardedVideo:
                        return rewardedVideo;
                    default:
                        Debug.LogError(string.Format("VungleWrapper::GetAdIds() placementType {0} is not known.", placementType));
                        return new string[0];
                }
            }
        }

        /// <summary>
        /// Both flags read false until a configuration has been loaded.
        /// </summary>
        public bool IsFreeHeartAllowed { get { return configuration != null ? configuration.freeHeartAllowed : false; } }
        public bool IsFreeGoldAllowed { get { return configuration != null ? configuration.freeGoldAllowed : false; } }

        #region Public Functions

        public string GetAppId(AdNetworkType networkType)
        {
            return configuration == null ? string.Empty : configuration.GetAppId(networkType);
        }

        public string GetAdId(AdNetworkType networkType, AdType placementType)
        {
            return configuration == null ? string.Empty : configuration.GetAdId(networkType, placementType);
        }

        public bool HasAnyRewardedAdId()
        {
            return configuration != null && configuration.HasAnyRewardedAdId();
        }

        public string[] GetAdIds(AdNetworkType networkType, AdType placementType)
        {
            return configuration == null ? new string[0] : configuration.GetAdIds(networkType, placementType);
        }

        #endregion
    }
}
