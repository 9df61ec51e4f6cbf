/*
 * Base for UI that starts rewarded video ads and mirrors ad availability. While enabled it keeps
 * networkIsReachable current from the reachability checker's event and polls the rewarded
 * integration's AdState once per real-time second, turning it into HandleLoadingChange calls for
 * subclasses. StartAd checks the block flag, network and ad state, then subscribes to the shown
 * and skipped events for one show; whichever fires first calls the subclass's RewardedVideoShown
 * or RewardedVideoSkipped, unblocks and unsubscribes both. OnDisable stops polling, drops every
 * subscription and clears the block.
 */
namespace Belrino.Mahjong
{
    using System.Collections;
    using Belrino.Mahjong.AnalyticsDataDispatching;
    using UnityEngine;

    public abstract class RewardedAdLoadingBehaviour : MonoBehaviour
    {
        protected bool networkIsReachable;

        protected bool adButtonBlocked;

        private static RewardedIntegration RewardedIntegration { get { return DataFramework.Instance.RewardedIntegration; } }

        private static NetworkReachabilityChecker ReachabilityChecker { get { return DataFramework.Instance.NetworkReachabilityChecker; } }

        protected bool AdLoading
        {
            get { return RewardedIntegration.AdState == AdState.Loading; }
        }

        protected bool AdProductActive { get; set; }

        /// <summary>
        /// With no callback the error appears as a popup; with one, the localized message for the
        /// error type goes to the caller instead and no popup shows.
        /// </summary>
        private void HandleAdnotStartable(ErrorType type, System.Action<string> onError = null)
        {
            if (onError == null)
            {
                PopupManager.Instance.ShowErrorPU(type);
            }
            else
            {
                onError(I2.Loc.ScriptLocalization.Get(PopupMessage.ErrorMessages[type]));
            }
        }

        /// <summary>
        /// Returns true only when the integration accepted the show; every false return leaves no
        /// ad event subscriptions behind.
        /// </summary>
        public bool StartAd(RewardedVideoType rewardedVideoType, System.Action<string> onError = null)
        {
            // Blocks a second tap while an ad is in flight; the flag clears in the shown or
            // skipped handler, or when the show is refused.
            if (this.adButtonBlocked)
            {
                return false;
            }

            // networkIsReachable is read in OnEnable and updated on reachability events, so it
            // stays false until the behaviour has been enabled with DataFramework present.
            if (!this.networkIsReachable)
            {
                this.HandleAdnotStartable(ErrorType.NoInternetConnection, onError);
                return false;
            }

            if (RewardedIntegration.AdState == AdState.FailedToLoad || RewardedIntegration.AdState == AdState.Unknown)
            {
                this.HandleAdnotStartable(ErrorType.NoAdAvailable, onError);
                return false;
            }

            // Any other state, such as Loading, refuses silently: no popup and no onError call.
            if (RewardedIntegration.AdState != AdState.Loaded)
            {
                return false;
            }

            this.adButtonBlocked = true;

            // Removing before adding keeps one subscription per event even if StartAd runs again;
            // removing a handler that isn't subscribed does nothing.
            RewardedIntegration.RewardedVideoShown -= this.OnRewardedVideoShown;
            RewardedIntegration.RewardedVideoShown += this.OnRewardedVideoShown;
            RewardedIntegration.RewardedVideoSkipped -= this.OnRewardedVideoSkipped;
            RewardedIntegration.RewardedVideoSkipped += this.OnRewardedVideoSkipped;

            // Reported before Show so subclasses lock their buttons while the ad runs.
            this.HandleLoadingChange(RewardedAdLaodingState.Loading);
            if (!RewardedIntegration.Show(rewardedVideoType))
            {
                // A refused show releases the button again.
                this.adButtonBlocked = false;
                RewardedIntegration.RewardedVideoShown -= this.OnRewardedVideoShown;
                RewardedIntegration.RewardedVideoSkipped -= this.OnRewardedVideoSkipped;
                return false;
            }

            return true;
        }

        protected virtual void HandleLoadingChange(RewardedAdLaodingState state)
        {
        }

        private IEnumerator SlowUpdate()
        {
            while (true)
            {
                // This check is separate from the ad-state chain, so when offline with a loaded ad
                // each tick reports NoInternet and then Loaded, and Loaded is the last call.
                if (!this.networkIsReachable)
                {
                    this.HandleLoadingChange(RewardedAdLaodingState.NoInternet);
                }
                if (RewardedIntegration.AdState == AdState.FailedToLoad || RewardedIntegration.AdState == AdState.Unknown)
                {
                    this.HandleLoadingChange(RewardedAdLaodingState.NotAvailable);
                }
                else if (RewardedIntegration.AdState == AdState.Loading)
                {
                    this.HandleLoadingChange(RewardedAdLaodingState.Loading);
                }
                else if (RewardedIntegration.AdState == AdState.Loaded)
                {
                    this.HandleLoadingChange(RewardedAdLaodingState.Loaded);
                }
                // Real-time seconds keep the one-second poll going when Time.timeScale is zero.
                yield return new WaitForSecondsRealtime(1);
            }
        }

        protected abstract void RewardedVideoShown();

        protected abstract void RewardedVideoSkipped();

        private void OnReachabilityChanged(object sender, NetworkReachabilityChangedEventArgs e)
        {
            // Reads the checker's LastState rather than the event arguments; any state other than
            // NotReachable counts as reachable.
            this.networkIsReachable = (ReachabilityChecker.LastState != NetworkReachability.NotReachable);
        }

        private void OnRewardedVideoShown(object sender, RewardedVideoEventArgs e)
        {
            // The subclass is rewarded first; then both events are dropped so the other outcome of
            // the same show cannot reward again.
            this.RewardedVideoShown();
            this.adButtonBlocked = false;
            RewardedIntegration.RewardedVideoShown -= this.OnRewardedVideoShown;
            RewardedIntegration.RewardedVideoSkipped -= this.OnRewardedVideoSkipped;
        }

        private void OnRewardedVideoSkipped(object sender, RewardedVideoEventArgs e)
        {
            this.RewardedVideoSkipped();
            this.adButtonBlocked = false;
            RewardedIntegration.RewardedVideoShown -= this.OnRewardedVideoShown;
            RewardedIntegration.RewardedVideoSkipped -= this.OnRewardedVideoSkipped;
        }

        protected virtual void OnEnable()
        {
            // When DataFramework.IsNull nothing is subscribed and no polling starts; otherwise
            // reachability is read once here because the event only reports later changes.
            if (!DataFramework.IsNull)
            {
                this.networkIsReachable = (ReachabilityChecker.LastState != NetworkReachability.NotReachable);
                ReachabilityChecker.NetworkReachabilityChanged -= this.OnReachabilityChanged;
                ReachabilityChecker.NetworkReachabilityChanged += this.OnReachabilityChanged;
                this.StartCoroutine(this.SlowUpdate());
            }
        }
        protected virtual void OnDisable()
        {
            if (!DataFramework.IsNull)
            {
                // Ends SlowUpdate; dropping the ad subscriptions and clearing the block means a
                // show finishing while disabled rewards nothing through this object and a later
                // StartAd isn't refused as blocked.
                this.StopAllCoroutines();
                RewardedIntegration.RewardedVideoShown -= this.OnRewardedVideoShown;
                RewardedIntegration.RewardedVideoSkipped -= this.OnRewardedVideoSkipped;
                this.adButtonBlocked = false;
                ReachabilityChecker.NetworkReachabilityChanged -= this.OnReachabilityChanged;
            }
        }
    }
}
