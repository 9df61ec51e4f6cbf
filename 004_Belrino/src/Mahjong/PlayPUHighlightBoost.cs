/*
 * Drives the rewarded-ad button for the free tile-highlight boost in the play popup.
 * HandleLoadingChange reacts only to new loading states, records the latest one for AdAvailable,
 * and shows exactly one of the spinner, loaded or unreachable indicators. Pressing the button
 * starts a FreeHighlightBoost rewarded video through the base StartAd. The shown and skipped
 * outcomes are forwarded to the play popup, which grants or withholds the free highlight.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
    using Belrino.Mahjong.AnalyticsDataDispatching;

    /// <summary>
    /// alias PlayPUMoreMatches (?); handling of heavily coupled boost selecting both from main store and the playPU; note: tilehilighting is no turnbased boost (thus: 'more matches')
    /// </summary>
    public class PlayPUHighlightBoost : RewardedAdLoadingBehaviour
    {
        #region Fields

        [SerializeField]
        private GameObject adLoadingSpinner;

        [SerializeField]
        private GameObject adLoadedIndicator;

        [SerializeField]
        private GameObject adNotReachableIndicator;

        [SerializeField]
        private PopupPlay playPU;

        [SerializeField]
        private InterfaceBoost boost;

        /// <summary>
        /// the most recent loading state, kept so that repeated notifications can be ignored and
        /// AdAvailable can be answered.
        /// </summary>
        private RewardedAdLaodingState lastState;

        #endregion Fields

        #region Properties

        /// <summary>
        /// the static accessors read DataFramework.Instance on each call rather than caching the
        /// references.
        /// </summary>
        private static RewardedIntegration RewardedIntegration
        {
            get
            {
                return DataFramework.Instance.RewardedIntegration;
            }
        }

        private static UserDataBehaviour UserData
        {
            get
            {
                return DataFramework.Instance.UserData;
            }
        }

        private static int HighlightProductAmount
        {
            get
            {
                // the number of highlight boosts the user currently holds, read fresh on each
                // access.
                return UserData.Consumables.GetBoostAmount(BoostTypes.HighlightPlayableTiles);
            }
        }

        public bool AdAvailable
        {
            get
            {
                return lastState == RewardedAdLaodingState.Loaded;
            }
        }

        #endregion Properties

        protected override void HandleLoadingChange(RewardedAdLaodingState state)
        {
            // repeated states return early, so neither the base handler nor the indicators run a
            // second time.
            if (lastState == state)
            {
                return;
            }

            lastState = state;

            base.HandleLoadingChange(state);

            // a state not listed here leaves all three indicators as they were.
            switch (state)
            {
                case RewardedAdLaodingState.NoInternet:
                case RewardedAdLaodingState.NotAvailable:
                    adLoadingSpinner.SetActive(false);
                    adLoadedIndicator.SetActive(false);
                    adNotReachableIndicator.SetActive(true);
                    break;

                case RewardedAdLaodingState.Loading:
                    adLoadingSpinner.SetActive(true);
                    adLoadedIndicator.SetActive(false);
                    adNotReachableIndicator.SetActive(false);
                    break;

                case RewardedAdLaodingState.Loaded:
                    adLoadingSpinner.SetActive(false);
                    adLoadedIndicator.SetActive(true);
                    adNotReachableIndicator.SetActive(false);
                    break;
            }
        }

        protected override void RewardedVideoSkipped()
        {
            // the popup is notified so it can handle the highlight not being granted.
            playPU.FreeHighlightSkipped();
        }

        protected override void RewardedVideoShown()
        {
            playPU.FreeHighlightRewarded();
        }

        /// <summary>
        /// initiates the process (i.e. checks loaded state, ...), if this fails, {@link: RewardedVideoSkipped} is called, {@link: RewardedVideoShown} upon success
        /// </summary>
        public void OnVideoHighlightPressed()
        {
            // the base class decides whether the video can play and later calls RewardedVideoShown
            // or RewardedVideoSkipped.
            StartAd(RewardedVideoType.FreeHighlightBoost, null);
        }
    }
}
