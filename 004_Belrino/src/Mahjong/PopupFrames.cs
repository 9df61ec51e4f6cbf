/*
 * A popup listing the frame choices for the profile, rebuilt on every enable and whenever its
 * toggle is switched on. Entries are sorted with the unlocked ones first and each gets
 * UpdateButtons as its refresh callback. When the popup closes, every configured selection is
 * marked as seen.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class PopupFrames : PopupBase
    {
        [SerializeField]
        private Transform selectionAnchor = null;
        [SerializeField]
        private ProfileSelectionObject selectionPrefab = null;
        private List<ProfileSelectionObject> shownSelections = new List<ProfileSelectionObject>();

        private static FBHandler FbHandler { get { return DataFramework.Instance.FBHandler; } }

        protected override void UpdatePopup(PopupDataBase newData)
        {
            OnClose = newData.onClose;
        }

        /// <summary>
        /// Only a true value rebuilds the list; a false value is ignored.
        /// </summary>
        public void OnToggleValueChanged(bool value)
        {
            if (value) UpdateContent();
        }

        public void UpdateButtons()
        {
            shownSelections.ForEach(s => s.UpdateButton());
        }

        private void Awake()
        {
            Assert.IsTrue(selectionAnchor != null, "selectionAnchor != null");
            Assert.IsTrue(selectionPrefab != null, "avatarPrselectionPrefabefab != null");
            HidesPreviousPus = true;
        }

        private void OnEnable()
        {
            UpdateContent();
        }

        protected override void OnDisable()
        {
            // Marks all profile selections, pictures included, not only frames.
            GameConfig.GameConfiguration.profileSelectionData.ForEach(DataFramework.Instance.ProfileObserver.MarkFeatureAsSeen);
            base.OnDisable();
        }

        private void UpdateContent()
        {
            // Clearing first keeps repeated rebuilds from stacking entries.
            if (shownSelections.Count > 0)
            {
                shownSelections.ForEach(s => Destroy(s.gameObject));
                shownSelections.Clear();
            }

            List<ProfileSelectionData> shownSelectionData =
                GameConfig.GameConfiguration.profileSelectionData.Where(p => p.ContentType == ProfileSelectionContentType.Frame).ToList();

            // An unlockable, unlocked frame scores 1000 minus UnlockValue and a locked one scores
            // only minus UnlockValue, so unlocked frames come first, each group sorted by
            // ascending unlock value.
            foreach (ProfileSelectionData data in shownSelectionData.OrderByDescending(d => (ProfileSelectionObject.IsUnlockable(d) && ProfileSelectionObject.IsUnlocked(d) ? 1000 : 0) - d.UnlockValue))
            {
                ProfileSelectionObject selection = Instantiate(selectionPrefab, selectionAnchor);
                // Frames whose UpdateWithData returns false are destroyed at once.
                bool result = selection.UpdateWithData(UpdateButtons, data);
                if (result)
                {
                    shownSelections.Add(selection);
                    selection.gameObject.SetActive(true);
                }
                else Destroy(selection.gameObject);
            }
        }
    }
}
