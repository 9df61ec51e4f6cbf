/*
 * Drives a free-heart rewarded-ad button and its label, and grants a heart product when the ad
 * finishes. The button may be locked for two reasons: the `isPossible` flag and the ad loading
 * state. `UpdateContent` sets `isPossible` from config, cooldown and heart state, and
 * `HandleLoadingChange` reacts to the loading state. `Locked` combines both reasons and mirrors
 * the result onto `lockButton`. `Update` polls the cooldown every frame to refresh the countdown
 * text, and it calls `UpdateContent` again once the cooldown runs out. `Inject` supplies the UI
 * references and subscribes to heart changes, and `OnDestroy` removes that subscription.
 */
using System;

namespace Belrino.Mahjong
{
    using I2.Loc;
    using TMPro;
    using UnityEngine;
    using UnityEngine.Assertions;

    public class FreeHeartAdManager :  RewardedAdLoadingBehaviour
    {
        private const string FreeHeartCooldownLocTag = "pu_newHearts_cooldown";
        private const string WatchAdLocTag = "pa_store_freeHeart";

        public TMP_Text text;
        public TMP_Text amountText;

        private bool locked = false;
        private bool isPossible;
        
        /// <summary>
        /// Last loading state seen by `HandleLoadingChange`; `UpdateWatchableState` only unlocks
        /// when this is `Loaded`.
        /// </summary>
        private RewardedAdLaodingState lastState;
        /// <summary>
        /// Localized format string for the countdown, loaded in `Start` and filled by
        /// `UpdateTimerText`.
        /// </summary>
        private string timerUnformatedString;
        /// <summary>
        /// Cooldown value from the previous frame, used by `Update` to detect the moment it drops
        /// to zero.
        /// </summary>
        private float priorTimeout;

        /// <summary>
        /// When set, no-ad messages go to this callback instead of opening an error popup.
        /// </summary>
        private Action<string> overrideNoAdAction;

        public ILockableSpriteButton lockButton;

        private static GameConfigBehaviour GameConfig
        {
            get { return DataFramework.Instance.GameConfig; }
        }

        private static UserDataBehaviour UserData
        {
            get { return DataFramework.Instance.UserData; }
        }

        private static VirtualGoodsHandler VGHandler
        {
            get { return DataFramework.Instance.VirtualGoodsHandler; }
        }

        /// <summary>
        /// True only when the configured free-heart product exists and grants at least one heart.
        /// </summary>
        private static bool IsProductAvailable()
        {
            string productId = GameConfig.UI.newHeartsPopup.freeHeartProductId;
            var product = GameConfig.GameConfiguration.GetProductById(productId);
            return product != null && product.goods.heart.count > 0;
        }
        
        public void Inject(TMP_Text text, TMP_Text amountText, ILockableSpriteButton locker, Action<string> errorAction = null)
        {
            this.text = text;
            this.amountText = amountText;
            lockButton = locker;
            overrideNoAdAction = errorAction;
            // Removing before adding keeps repeated `Inject` calls from registering the handler
            // twice.
            UserData.Consumables.HeartsChanged -= OnHeartsChanged;
            UserData.Consumables.HeartsChanged += OnHeartsChanged;
        }

        private void LockAction(bool adLoaded)
        {
            Locked = !adLoaded;
        }

        public bool Locked
        {
            // Reads as locked while `isPossible` is false, even if the stored flag is clear.
            get { return locked || !isPossible; }
            set
            {
                // The stored flag and the button both include `!isPossible`, so setting `false`
                // cannot unlock an impossible ad.
                var currentlyLocked = value || !isPossible;
                locked = currentlyLocked;
                if (lockButton != null)
                {
                    lockButton.Locked = currentlyLocked;
                }
            }
        }

        private void OnDestroy()
        {
            // Skips unsubscribing when the data framework is already gone, for example during
            // teardown.
            if (!DataFramework.IsNull)
            {
                UserData.Consumables.HeartsChanged -= OnHeartsChanged;
            }
        }

        private void OnHeartsChanged(Setting setting)
        {
            UpdateContent();
        }

        protected override void HandleLoadingChange(RewardedAdLaodingState state)
        {
            // No change, no updates required. Or scale button no assigned - Happens in level.
            if (this.lastState == state || lockButton == null)
            {
                return;
            }

            // Recorded before the switch, so `UpdateWatchableState` sees the new state even when
            // no case matches.
            this.lastState = state;

            switch (state)
            {
                case RewardedAdLaodingState.NoInternet:
                case RewardedAdLaodingState.NotAvailable:
                    Locked = true;
                    break;
                case RewardedAdLaodingState.Loading:
                    Locked = true;
                    break;
                case RewardedAdLaodingState.Loaded:
                    // A loaded ad unlocks the button only when `isPossible` currently allows it.
                    Locked = !isPossible;
                    break;
            }
        }

        protected override void RewardedVideoShown()
        {
            //Add hearts included in new hearts popup
            VGHandler.BuyProduct(GetProduct(), GoodAquiredTracking.Silent, false);

            //Start heart cooldown timer
            DataFramework.Instance.UserData.Consumables.SetFreeHeartCooldownSeconds((float)GameConfig.UI.newHeartsPopup.freeHeartCooldownDuration.GetTimeSpan().TotalSeconds);

            // With the cooldown now running, this sets `isPossible` false and locks the button
            // until `Update` sees the cooldown end.
            UpdateContent();
        }
        
        protected override void RewardedVideoSkipped()
        {
            //do nothing
        }

        protected override void OnEnable()
        {
            // Skipped when no `lockButton` is assigned yet, since `Inject` has not supplied the
            // UI.
            if (lockButton != null) {
                UpdateContent();
            }
            base.OnEnable();
        }
        
        void Start()
        {
            UpdateContent();
            // Loaded after `UpdateContent`; `Update`, which Unity calls after `Start`, is its
            // first user.
            timerUnformatedString = ScriptLocalization.Get(FreeHeartCooldownLocTag);
        }

        public void OnFreeHeartButtonPressed()
        {
            if (!isPossible)
            {
                // Full hearts take priority over the cooldown message; the cooldown is passed in
                // minutes, for example 1800 seconds gives 30.
                string msg = UserData.Consumables.HasMaxHearts() ? ScriptLocalization.Get("pu_error_heartsFull") : string.Format(ScriptLocalization.Get("pu_error_noHeartAdAvailable"), (float)GameConfig.UI.newHeartsPopup.freeHeartCooldownDuration.GetTimeSpan().TotalSeconds / 60f);
                if (overrideNoAdAction != null) {
                    overrideNoAdAction(msg);
                }
                else {
                    PopupManager.Instance.ShowPU(PopupType.Message, OpenFlags.None, new MessageData() { messageType = PopupMessageType.Error, uniqueMessage = msg });
                }
            }
            else
            {
                // Passes the override callback on, so ad failures reach the same handler as the
                // no-ad message.
                StartAd(RewardedVideoType.FreeHeart, overrideNoAdAction);
            }
        }

        private static GameConfiguration.Product GetProduct()
        {
            //Read product id from MGC, find product and goods

            string productId = GameConfig.UI.newHeartsPopup.freeHeartProductId;
            var product = GameConfig.GameConfiguration.GetProductById(productId);
            // These asserts hold the same conditions that `IsProductAvailable` checks.
            Assert.IsTrue(product != null, "product != null");
            Assert.IsTrue(product.goods.heart.count > 0, "product.goods.heart.count > 0");

            return product;
        }

        public void UpdateContent()
        {
            // Requires both the ads config switch and a valid heart product.
            bool watchable = GameConfig.AdsConfiguration.IsFreeHeartAllowed && IsProductAvailable();

            if (watchable)
            {
                if (text != null)
                {
                    amountText.text = "+" + GetProduct().goods.heart.count;
                }
            }

            // While the cooldown runs, the label is left for `UpdateTimerText` to write.
            if (UserData.Consumables.FreeHeartCooldownLeft <= 0)
            {
                if (text != null)
                {
                    text.text = ScriptLocalization.Get(WatchAdLocTag);
                }
            }

            // The ad is possible only when it is watchable, off cooldown, below max hearts and
            // without unlimited hearts.
            UpdateWatchableState(watchable && UserData.Consumables.FreeHeartCooldownLeft <= 0 && !UserData.Consumables.HasMaxHearts() && !UserData.Consumables.UnlimitedHeartsActive);
        }

        private void UpdateWatchableState(bool watchable)
        {
            isPossible = watchable;
            // Locks unless the ad is loaded and possible, regardless of the previous lock flag.
            Locked = lastState != RewardedAdLaodingState.Loaded || !isPossible;
        }

        private void UpdateTimerText()
        {
            float timeout = UserData.Consumables.FreeHeartCooldownLeft;

            // Splits seconds into parts, for example 3725.4 gives hours 1, minutes 2, seconds 5,
            // shown as "01:02:05"; 125 gives "02:05".
            int hours = (int)(timeout / (3600));
            int minutes = (int)((timeout / 60) % 60);
            int seconds = (int)(timeout % 60);
            string hoursString = hours > 0 ? hours.ToString("00") + ":" : string.Empty;

            if (text != null)
                text.text = string.Format(timerUnformatedString, hoursString + minutes.ToString("00") + ":" + seconds.ToString("00"));
        }

        void Update()
        {
            float timeout = UserData.Consumables.FreeHeartCooldownLeft;

            //If last remaining time was 0 and time is up, update the ad again.
            if (!isPossible)
            {
                // Runs only on the frame the cooldown crosses from positive to zero or below, so
                // the content refresh happens once.
                if (timeout <= 0 && priorTimeout > 0)
                {
                    UpdateContent();
                }
                else if (timeout > 0)
                {
                    UpdateTimerText();
                }
            }

            priorTimeout = timeout;
        }
    }
}
