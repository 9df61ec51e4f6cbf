/*
 * Shows the player's gold or spin-token count and animates increases. Start subscribes to the
 * matching change event and shows the current value without animation. On each change, a decrease,
 * or a change while the object is inactive, snaps the display. An increase shows a floating "+N"
 * text and, after a delay, counts the number up in steps through a CommandQueue that Update
 * advances. The spin variant hides itself until the player's furthest level reaches a configured
 * minimum.
 */
using CommandLibrary;
using System;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using Belrino.UI;
using System.Collections.Generic;

namespace Belrino.Mahjong
{
    public class InterfaceCurrency : MonoBehaviour
    {
        /// <summary>
        /// Selects which consumable is read, which change event is subscribed and what the button
        /// opens.
        /// </summary>
        public enum CurrencyType
        {
            Gold, Spin
        }

        //setttings and configuration
        [SerializeField] private TMP_Text currencyTextField = null;
        [SerializeField] private TMP_Text addedText = null;
        [SerializeField] private CurrencyType type = CurrencyType.Gold;
        [SerializeField] private Button button = null;
        [SerializeField] private ParticleSystem addParticles = null;

        /// <summary>
        /// currency is the latest value read from user data. textCurrency is the value on screen,
        /// which trails currency while a count-up runs.
        /// </summary>
        private int currency = 0;

        ////internal stared variables
        private int textCurrency = 0;
        /// <summary>
        /// Replaced on every currency change, so a new change drops any steps still pending from
        /// the previous one.
        /// </summary>
        private CommandQueue queue = null;
        private Vector3 baseAddedPos;
        /// <summary>
        /// Kept so ResetAddedText can stop a floating-text animation that is still running.
        /// </summary>
        private Coroutine addedTextRoutine = null;
        private int addedAmount = 0;

        private static UserDataBehaviour UserData => DataFramework.Instance.UserData;

        private static PopupManager popupManager => PopupManager.Instance;

        public static bool HoldAnimation = false;

        /// <summary>
        /// Gold opens the store focused on gold, and Spin opens the slot machine popup.
        /// </summary>
        public void OnCurrencyButtonTriggered()
        {
            switch (this.type)
            {
                case CurrencyType.Gold:
                    BottomUi.Instance.ShowStoreWithGoldFocus();
                    break;
                case CurrencyType.Spin:
                    popupManager.ShowPU(PopupType.SlotMachine);
                    break;
            }
        }

        private void Awake()
        {
            Assert.IsTrue(this.currencyTextField != null, "currencyTextField != null");
            Assert.IsTrue(this.addedText != null, "addedText != null");
            Assert.IsTrue(this.button != null, "button != null");
            Assert.IsTrue(this.addParticles != null, "addParticles != null");

            // Captured once, so every floating-text animation starts from and resets to this
            // position.
            this.baseAddedPos = addedText.transform.localPosition;
            this.addedText.alpha = 0.0f;

            this.button.Tag = ButtonTag.MenuBar;

            //disable spinmachine currency if unlock level not reached
            if(type == CurrencyType.Spin && DataFramework.Instance.GameConfig.Worlds.GetAbsoluteLevelIndex(UserData.Progress.Max) < DataFramework.Instance.GameConfig.GameConfiguration.ui.dogChallenge.minAbsLevelNumber)
            {
                // Deactivating here also defers Start, and with it the SpinTokensChanged
                // subscription, until the object is shown.
                gameObject.SetActive(false);
                //wait for progress update on reaching the right level
                UserData.ProgressChanged += OnProgressChanges;
            }
        }

        /// <summary>
        /// Once the level requirement is met, the handler unsubscribes itself so later progress
        /// changes do nothing. The dictionary argument is not used.
        /// </summary>
        private void OnProgressChanges(Dictionary<string, string> dict)
        {
            if(DataFramework.Instance.GameConfig.Worlds.GetAbsoluteLevelIndex(UserData.Progress.Max) >= DataFramework.Instance.GameConfig.GameConfiguration.ui.dogChallenge.minAbsLevelNumber)
            {
                gameObject.SetActive(true);
                UserData.ProgressChanged -= OnProgressChanges;
            }
        }

        /// <summary>
        /// Stops any running floating-text coroutine, then restores its position, scale and hidden
        /// alpha, so a new animation never competes with an old one.
        /// </summary>
        private void ResetAddedText(int amount = 0)
        {
            if (this.addedTextRoutine != null)
            {
                this.StopCoroutine(this.addedTextRoutine);
                this.addedTextRoutine = null;
            }

            this.addedAmount = amount;
            this.addedText.transform.localPosition = this.baseAddedPos;
            this.addedText.transform.localScale = Vector3.one;
            this.addedText.alpha = 0.0f;
        }

        /// <summary>
        /// activates the scoreAdded text
        /// </summary>
        /// <param name="amount">Amount of coins added in this particular call, NOT summed across multiple calls happening in quick succession</param>
        private void ActivateAddedText(int amount)
        {
            //basically just reset the position and text every time it is called, no matter
            //if there is an active routine running, if it is locked or not
            this.ResetAddedText(amount);
            this.addedText.text = "+ " + this.addedAmount.ToString();

            var cs = new CommandQueue();

            // Offsets from the base position: a 5-unit bounce up, a drop to 15 below, then a
            // 150-unit slide down.
            var moveUp = this.baseAddedPos + new Vector3(0, 5f, 0);
            var moveDown = this.baseAddedPos + new Vector3(0, -15f, 0);
            var moveOut = this.baseAddedPos + new Vector3(0, -150f, 0);

            var target = this.addedText.transform;
            var loopTime = 0.4f;
            var outTime = 1f;

            // The 2.2 s wait starts the floating text just after the 2.0 s delay before the
            // counter starts ticking in OnCurrencyChanged.
            cs.Enqueue(Commands.WaitForSeconds(2.2d));
            cs.Enqueue(Commands.Do(() => this.addedText.alpha = 1.0f));
            // Four branches run together: the particle burst plus movement (0.4 + 0.4 + 1 s),
            // scaling to 1.4 then 1.2, a fade that begins after loopTime, and clearing addedAmount
            // after a third of loopTime.
            cs.Enqueue(Commands.Parallel(
                Commands.Sequence(
                    Commands.Do(() => this.addParticles.Emit(35)),
                    Commands.MoveTo(target, moveUp, loopTime, Ease.OutSin()),
                    Commands.MoveTo(target, moveDown, loopTime, Ease.InSin()),
                    Commands.MoveTo(target, moveOut, outTime, Ease.Linear())
                ),
                Commands.Sequence(
                    Commands.ScaleTo(target, 1.4f, loopTime, Ease.InSin()),
                    Commands.ScaleTo(target, 1.2f, outTime, Ease.InSin())
                ),
                Commands.Sequence(
                    Commands.WaitForSeconds(loopTime),
                    Commands.AlphaTo(this.addedText, 0.0f, outTime, Ease.InSin())
                ),
                Commands.Sequence(
                    Commands.WaitForSeconds(loopTime / 3.0f),
                    Commands.Do(() => this.addedAmount = 0)
                )
            ));

            // The sequence runs inside a coroutine whose handle is stored so ResetAddedText can
            // stop it.
            this.addedTextRoutine = StartCoroutine(cs.WaitTillFinished(true));
        }

        /// <summary>
        /// Shows the stored value directly with no animation. On the first enable this runs before
        /// Start has read the real value.
        /// </summary>
        private void OnEnable()
        {
            this.addedAmount = 0;
            this.HardSetCurrency();
        }

        private void OnDestroy()
        {
            // All three handlers are removed whatever the type; removing one that was never added
            // has no effect on a C# event.
            if (DataFramework.IsNull == false)
            {
                UserData.ProgressChanged -= OnProgressChanges;
                UserData.Consumables.GoldChanged -= OnCurrencyChanged;
                UserData.Consumables.SpinTokensChanged -= OnCurrencyChanged;
            }
        }

        private void OnDisable()
        {
            // Clears the floating text so it does not reappear mid-animation when the object is
            // enabled again.
            this.ResetAddedText();
        }

        /// <summary>
        /// Snaps the display to the stored value. It is used for decreases, for inactive objects,
        /// at startup and at the end of each count-up.
        /// </summary>
        private void HardSetCurrency()
        {
            this.textCurrency = this.currency;
            this.currencyTextField.text = this.textCurrency.ToString();
        }

        private void Start()
        {
            switch (this.type)
            {
                case CurrencyType.Gold:
                    UserData.Consumables.GoldChanged += OnCurrencyChanged;
                    break;
                case CurrencyType.Spin:
                    UserData.Consumables.SpinTokensChanged += OnCurrencyChanged;
                    break;
            }

            this.UpdateInternalCurrencyAmount();
            this.HardSetCurrency();
        }

        private void Update()
        {
            if (this.queue != null)
            {
                // The queue only advances while this component is enabled and active, so the
                // count-up pauses with it.
                this.queue.Update(Time.deltaTime);
            }
        }

        private void UpdateInternalCurrencyAmount()
        {
            switch (this.type)
            {
                case CurrencyType.Gold:
                    this.currency = UserData.Consumables.Gold;
                    break;
                case CurrencyType.Spin:
                    this.currency = UserData.Consumables.SpinTokens;
                    break;
            }
        }
        
        private void OnCurrencyChanged(Setting setting)
        {
            // A fresh queue discards the unfinished count-up from any earlier change.
            this.queue = new CommandQueue();
            this.UpdateInternalCurrencyAmount();

            // Decreases snap at once. An inactive object cannot start the floating-text coroutine,
            // so it snaps too.
            if (this.currency < this.textCurrency || !this.gameObject.activeInHierarchy)
            {
                this.HardSetCurrency();
            }
            else
            {
                // Measured from the displayed value, so the part of an interrupted count-up that
                // was not yet shown is included. For example, shown 100 and actual 130 gives +30.
                var changeAmount = this.currency - this.textCurrency;
                this.ActivateAddedText(changeAmount);

                //how long should it take until ALL of the coins have been added to the 
                //visible currency? 
                float tickTime;
                if (changeAmount <= 50)
                    tickTime = 1.0f;
                else if (changeAmount <= 200)
                    tickTime = 1.5f;
                else if (changeAmount <= 1000)
                    tickTime = 2.0f;
                else if (changeAmount <= 4000)
                    tickTime = 2.5f;
                else
                    tickTime = 3.0f;

                //amount of increments
                int repeat = (int)(tickTime / 0.1f);

                // repeat is about ten ticks per second of tickTime. When the per-tick amount falls
                // below 1, each tick adds 1 instead. For example, changeAmount 5 gives five steps
                // of 1. A changeAmount of 0 gives repeat 0.
                float goldPerTick = (float)changeAmount / repeat;
                if (goldPerTick < 1.0f)
                {
                    goldPerTick = 1.0f;
                    repeat = changeAmount;
                }

                // Delays the count-up so it starts after the floating text appears.
                this.queue.Enqueue(Commands.WaitForSeconds(2.0d));

                // The count-up is enqueued only when this step runs, after the wait. The repeat >
                // 0 check skips it for a zero change.
                this.queue.Enqueue(Commands.Do(() =>
                {
                    if (repeat > 0)
                    {
                        // Each tick plays a sound, adds the truncated step and pulses the scale.
                        // HardSetCurrency afterwards corrects the remainder lost to truncation,
                        // then the scale returns to 1.
                        this.queue.Enqueue(Commands.Sequence(
                            Commands.Repeat(repeat,
                                Commands.Sequence(
                                    Commands.Do(() => AudioController.Instance.PlayAudio(SoundEffectType.AddCoin)),
                                    Commands.Do(() => this.IncreaseStep((int)goldPerTick)),
                                    Commands.ScaleTo(this.transform, 1.07f, 0.03f),
                                    Commands.ScaleTo(this.transform, 1.04f, 0.07f)
                                )),
                            Commands.Do(() => this.HardSetCurrency()),
                            Commands.ScaleTo(this.transform, 1f, 0.3f)
                        ));
                    }
                }));
            }
        }

        /// <summary>
        /// Advances only the displayed value; currency itself is not changed.
        /// </summary>
        private void IncreaseStep(int stepSize)
        {
            this.textCurrency += stepSize;
            this.currencyTextField.text = this.textCurrency.ToString();
        }
    }
}
