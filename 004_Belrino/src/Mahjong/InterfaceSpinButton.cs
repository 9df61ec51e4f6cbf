/*
 * Drives the daily spin button. UpdateSpinState reads Challenges.SpinAvailableState and the
 * server-seen flag to set the locked overlay, star and bubble. OnPressed either opens the daily
 * spin popup or shows a toast explaining why it cannot. State is re-read on enable, one frame
 * after Start, and whenever the spin, configuration, progress or server-seen events fire;
 * OnDestroy removes all these handlers.
 */
using Belrino.Mahjong.AnalyticsDataDispatching;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class InterfaceSpinButton : MonoBehaviour
    {
        [SerializeField] private UnityEngine.UI.Button spinButton;
        [SerializeField] private PageStore store;
        [SerializeField] private GameObject bubble;
        [SerializeField] private GameObject lockedObject;
        [SerializeField] private GameObject starObject;
        [SerializeField] private SpriteRenderer starImage;

        /// <summary>
        /// Each accessor reads DataFramework.Instance on every use, so nothing is cached between
        /// calls.
        /// </summary>
        private static FBHandler FBHandler { get { return DataFramework.Instance.FBHandler; } }
        private static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }
        private static Challenges Challenges { get { return DataFramework.Instance.Challenges; } }
        private static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
        private static PopupManager popupManager { get { return PopupManager.Instance; } }

        public void OnPressed()
        {
            // Until the server has been reached this session, every press only shows the internet
            // toast, whatever the spin state.
            if(!DataFramework.Instance.AwsLambda.HadSeenServerThisSession)
            {
                store.ShowToast(I2.Loc.ScriptLocalization.Get("pa_store_spinInternetToast"));
                return;
            }

            // Any state without a case here leaves the press without effect.
            switch (Challenges.SpinAvailableState)
            {
                case Challenges.SpinState.Claimable:
                    {
                        // Greyed before the popup opens; the popup's onClose re-runs
                        // UpdateSpinState to restore the real state.
                        GreyOut(true);
                        popupManager.ShowPU(PopupType.DailySpin, OpenFlags.ClearStack, new DailySpinPUData { onClose = () => { UpdateSpinState(null, null); } });
                    }
                    break;
                case Challenges.SpinState.UnderMinLevel:
                    {
                        store.ShowToast(string.Format(I2.Loc.ScriptLocalization.Get("pa_store_spinLevelNotReachedToast"), GameConfig.GameConfiguration.ui.dailySpin.minLevel));
                    }
                    break;
                case Challenges.SpinState.ClaimedToday:
                    {
                        store.ShowToast(I2.Loc.ScriptLocalization.Get("pa_store_spinAlreadyUsedToast"));

                    }
                    break;
                case Challenges.SpinState.StarsNeeded:
                    {
                        // Example: minStars 5 with 3 collected leaves 2, shown with the plural
                        // toast; 1 or fewer uses the singular toast without a number.
                        int starsLeft = GameConfig.GameConfiguration.ui.dailySpin.minStars - UserData.Settings.SpinStarsCollected;
                        if (starsLeft > 1)
                        {
                            store.ShowToast(String.Format(I2.Loc.ScriptLocalization.Get("pa_store_spinStarsNotReachedToast"), starsLeft));
                        }
                        else
                        {
                            store.ShowToast(I2.Loc.ScriptLocalization.Get("pa_store_spinStarNotReachedToast"));
                        }
                    }
                    break;
            }
        }

        private void OnEnable()
        {
            // On the first enable this runs before Start, so the first read happens before any
            // event subscription.
            UpdateSpinState(null, null);
        }

        private IEnumerator Start()
        {
            Assert.IsTrue(spinButton != null, "spinButton != null");
            Assert.IsTrue(store != null, "store!=null");
            Assert.IsTrue(bubble != null, "bubble!=null");
            Assert.IsTrue(lockedObject != null, "lockedObject!=null");
            Assert.IsTrue(starObject != null, "starObject!=null");
            Assert.IsTrue(starImage != null, "starText!=null");
            // Handlers added here and after the wait are all removed in OnDestroy; removing one
            // that was never added, for instance if the object is destroyed during the wait frame,
            // does nothing.
            Challenges.DailySpinChanged += UpdateSpinState;
            yield return null; // Wait one frame before subscribing to the remaining events
            GameConfig.ConfigLoader.ConfigurationValueChanged += UpdateSpinState;
            UserData.ProgressChanged += OnProgressChanged;
            UpdateSpinState(null, null);
        }

        private void OnProgressChanged(System.Collections.Generic.Dictionary<string, string> dict)
        {
            UpdateSpinState(null, null);
        }

        private void UpdateSpinState(object sender, EventArgs e)
        {
            Challenges.SpinState state = Challenges.SpinAvailableState;
            // Locked when the server has not been seen or the state is neither Claimable nor
            // StarsNeeded; for example ClaimedToday or UnderMinLevel lock the button, while
            // StarsNeeded stays unlocked with the star object shown but its image disabled.
            GreyOut(!DataFramework.Instance.AwsLambda.HadSeenServerThisSession || (state != Challenges.SpinState.Claimable && state != Challenges.SpinState.StarsNeeded));
            starObject.SetActive((state == Challenges.SpinState.StarsNeeded || state == Challenges.SpinState.Claimable));
            starImage.enabled = (state == Challenges.SpinState.Claimable);
            bubble.SetActive(state == Challenges.SpinState.Claimable);

            // While the server is unseen, OnServerSeen is hooked so the button refreshes once it
            // answers; the -= before += keeps it registered once even though UpdateSpinState runs
            // from many events.
            if (!DataFramework.Instance.AwsLambda.HadSeenServerThisSession)
            {
                DataFramework.Instance.AwsLambda.ServerSeen -= OnServerSeen;
                DataFramework.Instance.AwsLambda.ServerSeen += OnServerSeen;
            }
        }

        private void OnServerSeen(object sender, EventArgs e)
        {
            // Unhooks itself; the following refresh now sees the server and so does not hook it
            // again.
            DataFramework.Instance.AwsLambda.ServerSeen -= OnServerSeen;
            UpdateSpinState(this, System.EventArgs.Empty);
        }

        private void GreyOut(bool value)
        {
            // lockedObject is only toggled when its state differs; greying out also hides the
            // bubble, while ungreying leaves the bubble to UpdateSpinState.
            if (lockedObject.activeSelf != value)
            {
                lockedObject.SetActive(value);
            }

            if (value)
            {
                bubble.SetActive(false);
            }
        }

        private void OnDestroy()
        {
            // Unsubscribing is skipped when DataFramework.IsNull is true, since every accessor
            // used here goes through DataFramework.Instance.
            if (!DataFramework.IsNull)
            {
                Challenges.DailySpinChanged -= UpdateSpinState;
                GameConfig.ConfigLoader.ConfigurationValueChanged -= UpdateSpinState;
                UserData.ProgressChanged -= OnProgressChanged;
                DataFramework.Instance.AwsLambda.ServerSeen -= OnServerSeen;
            }
        }
    }
}
