/*
 * Souvenir popup for the current world. It has three toggles, one per barrier collection (index 0
 * to 2), and each collection has its own claimed flag. On enable, it selects the first unclaimed
 * collection and fills the slots, then refreshes again whenever the world progress changes. Slots
 * that are still short open a "get more" popup, and "collect all" opens a get-all popup. Both of
 * those popups reopen this one when they close. The static events let other code raise souvenir
 * queries and progress unlocks without holding an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class PopupSouvenirs : PopupBase
    {
        [SerializeField]
        private Text cityNameText;

        [SerializeField]
        private List<Toggle> toggles;

        [SerializeField]
        private List<Image> ticketCheckmarks;

        [SerializeField]
        private SouvenirSlot[] souvenirSlots;

        [SerializeField]
        private GameObject collectAllButton;

        [SerializeField]
        private GameObject closeButton;

        public static event LevelMapBehaviour.CollectableEventHandler QueriedSouvenir;
        public static event LevelMapBehaviour.ProgressEventHandler ProgressUnlocked;

        private static UIContextManager UIContext => DataFramework.Instance.UiContextManager;

        private WorldSetting CurrentWorldProgress => UserData.Progress.Worlds[UIContext.CurrentWorldIndex];

        public static void FireFindCollectable(int collectableIndex)
        {
            if (QueriedSouvenir != null)
            {
                QueriedSouvenir(collectableIndex);
            }
        }

        public static void FireProgressUnlocked(UserProgress.ProgressType progressType)
        {
            if (ProgressUnlocked != null)
            {
                ProgressUnlocked(progressType);
            }
        }

        public void OnCollectAllButtonClicked()
        {
            // The collection index is the position of the first toggle that is on, so it follows
            // toggle order.
            var index = this.toggles.FindIndex(t => t.isOn);

            var collectables = UIContext.CurrentWorldData.BarrierCollections[index].collectables;

            CloseAndShowGetAll(collectables.Select(c => c.index).ToArray());
        }

        public void OnToggleClicked(bool active)
        {
            // Toggles fire for both on and off, so only the toggle being switched on triggers a
            // refresh.
            if (active)
            {
                var index = toggles.FindIndex(t => t.isOn);
                this.UpdateSlots(this.souvenirSlots, index);
            }
        }

        /// <summary>
        /// Maps a collection index to its claimed flag: 0 is the first gate, 1 the second gate and
        /// 2 the next world. Any other index throws, so callers must stay within 0 to 2.
        /// </summary>
        private bool GetClaimStateForIndex(int index)
        {
            if (index == 0)
            {
                return this.CurrentWorldProgress.Collection.GateClaimed;
            }
            else if (index == 1)
            {
                return this.CurrentWorldProgress.Collection.SecondGateClaimed;
            }
            else if (index == 2)
            {
                return this.CurrentWorldProgress.Collection.NextWorldClaimed;
            }

            throw new ArgumentOutOfRangeException("index");
        }

        private void CloseAndShowGetAll(int[] collectables)
        {
            var getAllData = new GetAllPUData
            {
                collectables = collectables,
                onClose = () => popupManager.ShowPU(PopupType.Souveniers, OpenFlags.None, null) // Reopen on close.
            };

            // ClearStack is used when opening the get-all popup, and its onClose brings the
            // souvenir popup back with no data.
            popupManager.ShowPU(PopupType.GetAll, OpenFlags.ClearStack, getAllData);
        }

        void Awake()
        {
            Assert.IsTrue(this.cityNameText != null, "cityNametext != null");
            Assert.IsFalse(this.toggles.IsNullOrEmpty(), "toggles.IsNullOrEmpty()");
            // Exactly three toggles are required, matching the three indices that
            // GetClaimStateForIndex accepts.
            Assert.IsTrue(this.toggles.Count == 3, "toggles.Count == 3");
            Assert.IsFalse(this.souvenirSlots.IsNullOrEmpty(), "souvenirSlots.IsNullOrEmpty()");
            Assert.IsTrue(this.collectAllButton != null, "collectAllButton != null");
            Assert.IsTrue(this.closeButton != null, "closeButton != null");

            this.HidesPreviousPus = true;
        }

        /// <summary>
        /// Each ticket checkmark shows its collection's claimed flag, so there can be at most three
        /// checkmarks. Then the first unclaimed collection is selected, or the third collection if
        /// the first two are claimed.
        /// </summary>
        private void UpdateAllSlots(Setting setting = null)
        {
            for (int i = 0; i < this.ticketCheckmarks.Count; i++)
            {
                this.ticketCheckmarks[i].enabled = this.GetClaimStateForIndex(i);
            }

            Toggle toggle = null;
            if (!this.GetClaimStateForIndex(0))
            {
                toggle = this.toggles[0];
                this.UpdateSlots(this.souvenirSlots, 0);
            }
            else if (!this.GetClaimStateForIndex(1))
            {
                toggle = this.toggles[1];
                this.UpdateSlots(this.souvenirSlots, 1);
            }
            else
            {
                toggle = this.toggles[2];
                this.UpdateSlots(this.souvenirSlots, 2);
            }

            // Sets every toggle so that only the chosen one is on.
            this.toggles.ForEach(t => t.isOn = (t == toggle));
        }

        private void UpdateSlots(IList<SouvenirSlot> slots, int index)
        {
            // Fills one slot per collectable in the collection, so souvenirSlots must hold at
            // least collectibleCount entries. Extra slots are left untouched.
            for (int i = 0; i < UIContext.CurrentWorldData.BarrierCollections[index].collectibleCount; i++)
            {
                this.UpdateSlot(slots[i], UIContext.CurrentWorldData.BarrierCollections[index].collectables[i]);
            }

            // Collect all is offered only while the shown collection is unclaimed.
            this.collectAllButton.SetActive(!this.GetClaimStateForIndex(index));
        }

        private void UpdateSlot(SouvenirSlot slot, CollectableData data)
        {
            var setting = this.CurrentWorldProgress.Collection.Collectables[data.index];

            // A claimed collectable shows as full. For example, with count 5 and Amount 2, it
            // shows 5/5 when claimed and 2/5 when not.
            var amount = setting.Claimed ? data.count : setting.Amount;

            var needed = data.count;
            slot.UpdateWithData(new SouvenirSlotData(amount, needed, UIContext.CurrentWorldAssets.GetSouvenier((uint)data.index)));

            // Slots are refilled on every refresh, so old listeners are removed first; otherwise
            // clicks would stack handlers.
            slot.Button.onClick.RemoveAllListeners();
            // Only a slot still short of its needed count stays clickable and gets a handler.
            slot.Button.interactable = amount < needed;

            if (slot.Button.IsInteractable())
            {
                slot.Button.onClick.AddListener(() => this.OnSouvenirButtonPressed(data.index));
            }
        }

        private void OnSouvenirButtonPressed(int collectableIndex)
        {
            var souvenirPUData = new GetMoreSouvenirsPUData
            {
                colData = UIContext.CurrentWorldData.GetCollectibleData(collectableIndex),
                onClose = () => popupManager.ShowPU(PopupType.Souveniers, OpenFlags.None, null) // Reopen on close.
            };

            // OnClose is set before ClosePU, so the "get more" popup opens with ClearStack from
            // that callback, and its own onClose reopens this popup.
            this.OnClose = () => popupManager.ShowPU(PopupType.GetMoreSouvenirs, OpenFlags.ClearStack, souvenirPUData);

            this.ClosePU(false);
        }

        void OnEnable()
        {
            this.cityNameText.text = ScriptLocalization.Get(string.Format("worldName_{0}", UIContext.CurrentWorldData.WorldName));

            this.UpdateAllSlots();

            // Removing the handler before adding it keeps repeated enables from subscribing twice.
            this.CurrentWorldProgress.Changed -= this.UpdateAllSlots;
            this.CurrentWorldProgress.Changed += this.UpdateAllSlots;

            // While the souvenir tutorial runs, it is advanced only if some slot has a positive
            // amount. It is given the close button and the first such slot's button.
            if (FTUEManager.Instance.IsRunningFTUE<SouvenierFTUE>())
            {
                if (this.souvenirSlots.Any(s => s.Amount > 0))
                {
                    FTUEManager.Instance.StepCurrentFTUE<SouvenierFTUE>(new SouvenierFTUEData
                    {
                        closeButton = this.closeButton.GetComponentInChildren<Button>(),
                        souvenierPU = this,
                        missingSouvenierButton = this.souvenirSlots.First(s => s.Amount > 0).GetComponentInChildren<Button>()
                    });
                }
            }
            else if (FTUEManager.Instance.IsRunningFTUE<ClosedBarrierReachedFTUE>())
            {
                if (this.souvenirSlots.Any(s => s.Amount < s.Needed))
                {
                    // For the closed barrier tutorial, the first slot still below its needed count
                    // supplies the highlighted button.
                    var slot = this.souvenirSlots.First(s => s.Amount < s.Needed).gameObject;
                    FTUEManager.Instance.StepCurrentFTUE<ClosedBarrierReachedFTUE>(new ClosedBarrierReachedFTUEData
                    {
                        button = slot.GetComponentInChildren<Button>()
                    });
                }
            }
        }

        protected override void OnDisable()
        {
            if (!DataFramework.IsNull)
            {
                // Unsubscribes from the same world's progress. The DataFramework check skips this
                // when no instance is reported.
                this.CurrentWorldProgress.Changed -= this.UpdateAllSlots;
            }

            base.OnDisable();
        }
    }
}
