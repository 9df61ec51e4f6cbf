/*
 * Drives a settings menu from a Toggle by animating its option buttons in or out.
 * SetSettingsVisibility and SetSettingsVisibilityNoSound both end in
 * SetSettingsVisibilityInternal. That method sets the interactable state of every child Button,
 * then builds one staggered scale sequence per option and runs them in parallel as a coroutine on
 * queueRunner. Only SetSettingsVisibility raises the static ToggleOnEvent, and only when opening.
 * The NoSound variant instead flips the toggle with its listeners detached. Awake must have run
 * first, since it fills the buttons array that the internal method loops over.
 */
using System.Collections;
using System.Collections.Generic;
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong {
    [RequireComponent(typeof(Toggle))]
    public class InterfaceSettingsButton : MonoBehaviour {
        public bool IsOpen { get { return Toggle.isOn; } }

        public delegate void ToggleOnHandler();
        /// <summary>
        /// Static, so every subscriber hears an open from any instance of this component.
        /// </summary>
        public static event ToggleOnHandler ToggleOnEvent;
        /// <summary>
        /// Stagger step in seconds between consecutive option buttons.
        /// </summary>
        private const float Delay = 0.03f;
        private const float ScaleSpeed = 0.1f;

        [SerializeField] private InterfaceOptionButton[] optionButtons;

        /// <summary>
        /// Coroutines are started and stopped on this component rather than on this one; Awake
        /// asserts that it is assigned.
        /// </summary>
        [SerializeField] private MonoBehaviour queueRunner;

        /// <summary>
        /// Holds the running animation so that a new call can stop it; the queue's last command
        /// sets it back to null.
        /// </summary>
        private IEnumerator coroutine;

        #region Singleton

        private Toggle toggle;

        private Toggle Toggle {
            get {
                if (toggle == null) {
                    toggle = GetComponent<Toggle>();
                }
                return toggle;
            }
        }

        #endregion

        private Button[] buttons;

        private static void OnToggleOn() {
            if (ToggleOnEvent != null) {
                ToggleOnEvent();
            }
        }

        public void SetSettingsVisibility(bool enable) {
            SetSettingsVisibilityInternal(enable);
            if (enable) {
                OnToggleOn();
            }
        }

        public void SetSettingsVisibilityNoSound(bool enable) {
            // Swaps in an empty event so that setting isOn fires none of the registered listeners,
            // then restores the original listeners.
            var cache = Toggle.onValueChanged;
            Toggle.onValueChanged = new Toggle.ToggleEvent();
            Toggle.isOn = enable;
            Toggle.onValueChanged = cache;
            SetSettingsVisibilityInternal(enable);
        }

        public bool IsInteractable {
            get {
                return Toggle.interactable;
            }
        }

        public void SetInteractable(bool interactable)
        {
            Toggle.interactable = interactable;
        }

        private void SetSettingsVisibilityInternal(bool enable) {
            // buttons includes inactive children and is filled in Awake; a call before Awake fails
            // here.
            foreach (var button in buttons) {
                button.interactable = enable;
            }

            // if the GameObject is not active, simply set all elements inactive
            if (!gameObject.activeInHierarchy) {
                foreach (var option in optionButtons) {
                    option.Active = false;
                }
                return;
            }

            var queue = new CommandQueue();
            // Opening grows each option from zero to full size, and closing does the reverse.
            var zeroScale = enable ? Vector3.zero : Vector3.one;
            var fullScale = enable ? Vector3.one : Vector3.zero;

            // create scale animation for every option button
            var queues = new List<CommandDelegate>();
            var buttonScaleCommands = new List<CommandDelegate>();

            // Opening waits 0.01, 0.04, 0.07 and so on, so the first option goes first. Closing
            // four options starts at 0.13 and waits 0.13, 0.10, 0.07, 0.04, so the last option
            // closes first.
            var delay = 0.01f;
            if(!enable) {
                delay += optionButtons.Length * Delay;
            }
            
            var easeUsed = enable ? Ease.OutElastic() : Ease.InBack(0.2);

            foreach (var option in optionButtons) {
                // Local copy that each lambda captures, so every command targets its own option.
                var tmpButton = option;
                // Snaps to the start scale so the animation always begins from zero or full size,
                // even if a previous run was stopped midway.
                option.transform.localScale = zeroScale;
                
                // An option is activated before it grows when opening, and deactivated only after
                // it has shrunk when closing.
                if(enable) {
                    buttonScaleCommands.Add(
                    Commands.Do(() => tmpButton.Active = true));
                }

                buttonScaleCommands.Add(Commands.WaitForSeconds(delay));
                buttonScaleCommands.Add(Commands.ScaleTo(option.transform.gameObject,
                    fullScale, ScaleSpeed, easeUsed));
                
                if(!enable) {
                    buttonScaleCommands.Add(
                Commands.Do(() => tmpButton.Active = false));
                }
                queues.Add(Commands.Sequence(buttonScaleCommands.ToArray()));

                if(enable)
                    delay += Delay;
                else
                    delay -= Delay;
                
                // allow for re-using the queue
                buttonScaleCommands.Clear();
            }

            queue.Enqueue(Commands.Parallel(queues.ToArray()));

            // Runs last, so the field is cleared only after every option has finished animating.
            queue.Enqueue(Commands.Do(() => {
                coroutine = null;
            }));

            // Stops an unfinished previous animation so two queues do not scale the same options
            // at once.
            if (coroutine != null) {
                queueRunner.StopCoroutine(coroutine);
            }
            coroutine = queue.WaitTillFinishedUnscaled();
            queueRunner.StartCoroutine(coroutine);
        }

        void Awake() {
            Assert.IsTrue(queueRunner != null, "queueRunner != null");
            // Passing true also collects buttons on inactive children.
            buttons = GetComponentsInChildren<Button>(true);
        }
    }
}
