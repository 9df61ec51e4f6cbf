/*
 * Controls one gate on a world map: it shows a ticket marker once the gate is claimed and passes
 * button presses to a ticket UI only when this gate is the next one to claim. Init stores the
 * world index, gate index and ticket UI, subscribes to progress and world-asset events, shows only
 * the ticket slot matching the gate, and then refreshes. Each event runs UpdateLockState, which
 * reads the gate's claim state from user progress, toggles the ticket, disables the button scale
 * effect once claimed and rebinds the click handler. Animation mode hides the ticket and suspends
 * those refreshes until it is switched off.
 */
using System.Collections.Generic;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class CityGate : MonoBehaviour
    {
        [SerializeField]
        private Button button;

        [SerializeField]
        private GameObject ticket;
        [SerializeField]
        private GameObject[] tickets;
        [SerializeField]
        private GameObject[] ticketsButtons;
        [SerializeField]
        private Transform avatarAnchor;

        /// <summary>
        /// Set by Init; worldIndex selects the entry in user progress worlds, and gateIndex is this
        /// gate's position among the world's gates and ticket slots.
        /// </summary>
        private int worldIndex;
        private uint gateIndex;

        /// <summary>
        /// While true, UpdateLockState returns at once, so progress or world events cannot change
        /// the ticket or the click binding during an animation.
        /// </summary>
        private bool animationMode;

        private InterfaceTicketUi ticketUi;


        public void SetActiveAnimationMode(bool active)
        {
            animationMode = active;
            if (active)
            {
                ticket.SetActive(false);
            }
            else
            {
                OnProgressChanged(null);
            }
        }

        protected static UserDataBehaviour UserData
        {
            get { return DataFramework.Instance.UserData; }
        }

        private static PopupManager PopupManager
        {
            get { return Mahjong.PopupManager.Instance; }
        }
        private static UIContextManager UIContext
        {
            get { return DataFramework.Instance.UiContextManager; }
        }

        public Button Button
        {
            get { return button; }
        }

        public Transform AvatarAnchor
        {
            get { return avatarAnchor; }
        }

        private WorldSetting WorldSetting
        {
            get { return UserData.Progress.Worlds[worldIndex]; }
        }

        /// <summary>
        /// Must run before any refresh, because WorldSetting reads worldIndex. Removing each
        /// handler before adding it keeps a single subscription when Init is called again on the
        /// same gate.
        /// </summary>
        public void Init(int worldIndex, uint gateIndex, InterfaceTicketUi ticketUi)
        {
            this.ticketUi = ticketUi;
            this.worldIndex = worldIndex;
            this.gateIndex = gateIndex;

            UserData.ProgressChanged -= OnProgressChanged;
            UserData.ProgressChanged += OnProgressChanged;

            UIContext.WorldAssetsChanged -= OnWorldChanged;
            UIContext.WorldAssetsChanged += OnWorldChanged;

            // Only the slot whose index equals gateIndex is shown. With gateIndex 1 and three
            // slots, slots 0 and 2 are hidden; a gateIndex past the end hides every slot.
            for (int i = 0; i < tickets.Length; ++i)
            {
                var ticketButton = ticketsButtons[i];
                ticketButton.SetActive(i == gateIndex);

                var ticket = tickets[i];
                ticket.SetActive(i == gateIndex);
            }

            OnProgressChanged(null);
        }

        private void OnButtonPressed()
        {
            // Presses are ignored when this gate is already claimed or the previous gate is not.
            // For gateIndex 2, gate 2 must be unclaimed and gate 1 claimed; gate 0 only needs to
            // be unclaimed itself.
            if (WorldSetting.Collection.GateIndexClaimed(gateIndex) || 
                (gateIndex > 0 && !WorldSetting.Collection.GateIndexClaimed(gateIndex - 1)))
            {
                return;
            }
            ticketUi.OnButtonPressed();
        }

        private void OnWorldChanged(object sender, System.EventArgs e)
        {
            UpdateLockState();
        }

        private void OnProgressChanged(Dictionary<string, string> dict)
        {
            UpdateLockState();
        }

        private void UpdateLockState()
        {
            if (animationMode)
            {
                return;
            }

            Assert.IsTrue(WorldSetting != null, "WorldSetting != null");
            Assert.IsTrue(WorldSetting.Collection != null, "WorldSetting.Collection != null");

            bool claimed = WorldSetting.Collection.GateIndexClaimed(gateIndex);

            if (claimed)
            {
                // The scale effect is turned off once the gate is claimed, and nothing here turns
                // it back on.
                var buttonScaleEffect = button.GetComponent<ButtonScaleEffect>();
                Assert.IsTrue(buttonScaleEffect != null, "buttonScaleEffect != null");
                buttonScaleEffect.enabled = false;
            }

            ticket.SetActive(claimed);

            // Clearing every listener first leaves exactly one OnButtonPressed handler however
            // many refreshes happen, but it also drops listeners added by other code.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnButtonPressed);
        }

        private void OnDestroy()
        {
            // DataFramework may already be gone when the scene unloads, so unsubscribing is
            // skipped in that case.
            if (!DataFramework.IsNull)
            {
                UserData.ProgressChanged -= OnProgressChanged;
                UIContext.WorldAssetsChanged -= OnWorldChanged;
            }
        }

        private void Awake()
        {
            Assert.IsTrue(button != null, "button != null");

            Assert.IsFalse(tickets.IsNullOrEmpty(), "tickets.IsNullOrEmpty()");
            Assert.IsFalse(ticketsButtons.IsNullOrEmpty(), "ticketsButtons.IsNullOrEmpty()");
            // Init indexes tickets and ticketsButtons with the same loop counter, which is why
            // their lengths must match.
            Assert.IsTrue(tickets.Length == ticketsButtons.Length, "(tickets.Length == ticketsButtons.Length");

            Assert.IsTrue(avatarAnchor != null, "avatarAnchor != null");
        }

        private void Start()
        {
            button.onClick.RemoveListener(OnButtonPressed);
            button.onClick.AddListener(OnButtonPressed);
        }
    }
}
