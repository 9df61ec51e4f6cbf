using System;
using I2.Loc;
using TMPro;
using Belrino.Mahjong;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Shows the current heart status in the interface.
    /// </summary>
    [RequireComponent(typeof(Button))]
    public class InterfaceHearts : MonoBehaviour
    {
        #region members

        /// <summary>
        /// The field that displays the amount of available hearts.
        /// </summary>
        [SerializeField]
        private TMP_Text heartsAmountTextField;

        /// <summary>
        /// The field that displays the time until the next heart will be refilled.
        /// </summary>
        [SerializeField]
        private TMP_Text heartsNextInTextField;

        /// <summary>
        /// The button that may trigger the shop.
        /// </summary>
        [SerializeField]
        private Belrino.UI.Button heartButton;

        /// <summary>
        /// Denotes the last display state of the Interface Hearts.
        /// </summary>
        private DisplayState lastDisplayState = DisplayState.None;

        /// <summary>
        /// The minutes shown in the interface.
        /// </summary>
        private int minutesShown = -1;

        /// <summary>
        /// The hours shown in the interface.
        /// </summary>
        private int hoursShown = -1;

        /// <summary>
        /// The seconds shown in the interface.
        /// </summary>
        private int secondsShown = -1;

        /// <summary>
        /// The hearts shown in the interface.
        /// </summary>
        private int heartsShown = -1;
        #endregion

        #region Properties

        /// <summary>
        /// Returns the DataFramework's GameConfig component.
        /// </summary>
        private static GameConfigBehaviour GameConfig
        {
            get
            {
                return DataFramework.Instance.GameConfig;
            }
        }

        /// <summary>
        /// Returns the DataFramework's UserData component.
        /// </summary>
        private static UserDataBehaviour UserData
        {
            get
            {
                return DataFramework.Instance.UserData;
            }
        }

        private static PopupManager popupManager
        {
            get { return PopupManager.Instance; }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Handles the hearts buy button press.
        /// Shows the store with the focus on the hearts.
        /// </summary>
        public void OnBuyHeartsButtonTriggered()
        {
            BottomUi.Instance.ShowStoreWithHeartsFocus();
        }
        #endregion

        #region MonoBehaviour

        /// <summary>
        /// Called by Unity when creating.
        /// </summary>
        private void Awake()
        {
            Assert.IsTrue(this.heartsAmountTextField != null, "heartsAmountTextField != null");
            Assert.IsTrue(this.heartsNextInTextField != null, "heartsNextInTextField != null");
            Assert.IsTrue(this.heartButton != null, "heartButton != null");

            // Removing the handler before adding it prevents a double subscription if Awake runs
            // against the same consumables again.
            UserData.Consumables.HasFirstAdditionalHeartChanged -= this.OnHasFirstAdditionalHeartChanged;
            UserData.Consumables.HasFirstAdditionalHeartChanged += this.OnHasFirstAdditionalHeartChanged;

            this.heartButton.Tag = UI.ButtonTag.MenuBar;
        }

        /// <summary>
        /// OnDestroy is called when this element is erased.
        /// </summary>
        private void OnDestroy()
        {
            // The framework may already be gone during teardown, so unsubscribing is skipped in
            // that case.
            if (!DataFramework.IsNull)
            {
                UserData.Consumables.HasFirstAdditionalHeartChanged -= this.OnHasFirstAdditionalHeartChanged;
            }
        }

        /// <summary>
        /// Called, when the <see cref="Consumables.HasFirstAdditionalHeart"/>.
        /// Resets the Last Display State.
        /// </summary>
        private void OnHasFirstAdditionalHeartChanged(Setting setting)
        {
            // Resetting to None forces the next Update to redraw the full or unlimited text.
            this.lastDisplayState = DisplayState.None;
        }

        /// <summary>
        /// Update this instance.
        /// </summary>
        private void Update()
        {
            // Unlimited hearts take priority over full hearts, and full hearts over refilling.
            bool currentlyUnlimited = UserData.Consumables.UnlimitedHeartsActive;
            bool heartsFull = UserData.Consumables.HasMaxHearts();

            if (currentlyUnlimited) // if unlimited hearts are active
            {
                if (this.lastDisplayState != DisplayState.Unlimited)
                {
                    this.lastDisplayState = DisplayState.Unlimited;
                    this.heartsAmountTextField.text = "\u221e";
                    // Resetting heartsShown forces the count to redraw when the display falls back
                    // to refilling.
                    this.heartsShown = -1;
                }

                float secondsLeft = UserData.Consumables.UnlimitedHeartsSecondsLeft;
                // For example, 3725 seconds left gives 1 hour, 2 minutes and 5 seconds.
                int numberOfFullHours = (int)Math.Floor(secondsLeft / 3600);
                int numberOfFullMinutes = (int)Math.Floor((secondsLeft / 60) % 60);
                int numberOfSeconds = ((int)secondsLeft) % 60;

                // The text is rebuilt only when one of the displayed units changes, which avoids
                // setting it every frame.
                if (numberOfFullHours != this.hoursShown ||
                    numberOfSeconds != this.secondsShown ||
                    numberOfFullMinutes != this.minutesShown)
                {
                    this.heartsNextInTextField.text = TimeHelper.GenerateTimeString(string.Empty, TimeSpan.FromSeconds(secondsLeft), string.Empty);

                    this.hoursShown = numberOfFullHours;
                    this.minutesShown = numberOfFullMinutes;
                    this.secondsShown = numberOfSeconds;
                }
            }
            else if (heartsFull)
            {
                if (this.lastDisplayState != DisplayState.Full)
                {
                    this.heartsAmountTextField.text = UserData.Consumables.Hearts.ToString();
                    this.heartsNextInTextField.text = ScriptLocalization.Get("interface_heartsFull");
                    this.lastDisplayState = DisplayState.Full;

                    // The cached values are reset so that the next refilling or unlimited frame
                    // redraws at once.
                    this.minutesShown = -1;
                    this.hoursShown = -1;
                    this.secondsShown = -1;
                    this.heartsShown = -1;
                }
            }
            else
            {
                // This state is set every frame. It is used only to detect transitions into the
                // other two states.
                this.lastDisplayState = DisplayState.Refilling;

                if (this.heartsShown != UserData.Consumables.Hearts)
                {
                    this.heartsAmountTextField.text = UserData.Consumables.Hearts.ToString();
                    this.heartsShown = UserData.Consumables.Hearts;
                }

                float secondsLeft = UserData.Consumables.NextHeartInSeconds;
                // Minutes are not wrapped here. For example, 125 seconds left shows 02:05, and
                // 6000 seconds shows 100:00.
                int numberOfFullMinutes = (int)Math.Floor(secondsLeft / 60);
                int numberOfSeconds = ((int)secondsLeft) % 60;

                if (numberOfSeconds != this.secondsShown ||
                    numberOfFullMinutes != this.minutesShown)
                {
                    this.heartsNextInTextField.text = numberOfFullMinutes.ToString("00") + ":" + numberOfSeconds.ToString("00");

                    this.minutesShown = numberOfFullMinutes;
                    this.secondsShown = numberOfSeconds;
                }
            }
        }

        #endregion

        /// <summary>
        /// Denotes the possible states the interface can have.
        /// </summary>
        private enum DisplayState
        {
            None,
            Full,
            Refilling,
            Unlimited,
        }
    }
}
