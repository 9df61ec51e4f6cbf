/*
 * A popup listing the picture choices for the profile. Each time it is enabled it rebuilds its
 * entries from the configured selection data, puts the Facebook profile picture first when logged
 * in, and sorts them. Every entry gets UpdateButtons as its callback, so a change in one entry
 * refreshes the buttons of all shown entries. When the popup closes, every configured selection is
 * marked as seen, not only the pictures.
 */
using Facebook.Unity;
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class PopupAvatars : PopupBase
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
            // Covers every entry in profileSelectionData, frames included.
            GameConfig.GameConfiguration.profileSelectionData.ForEach(DataFramework.Instance.ProfileObserver.MarkFeatureAsSeen);
            base.OnDisable();
        }

        private void UpdateContent()
        {
            // Old entries are destroyed first so that enabling the popup again does not add
            // duplicates.
            if (shownSelections.Count > 0)
            {
                shownSelections.ForEach(s => Destroy(s.gameObject));
                shownSelections.Clear();
            }

            List<ProfileSelectionData> shownSelectionData =
                GameConfig.GameConfiguration.profileSelectionData.Where(p => p.ContentType == ProfileSelectionContentType.Picture).ToList();
            if (FB.IsLoggedIn)
            {
                // The Facebook picture is free: it has no unlock type, an unlock value of 0 and a
                // gold price of 0.
                shownSelectionData.Insert(0, new ProfileSelectionData()
                {
                    ContentType = ProfileSelectionContentType.Picture,
                    ContentValue = UserProfile.FacebookProfilePictureId,
                    UnlockType = ProfileSelectionUnlockType.None,
                    UnlockValue = 0,
                    GoldPrice = 0,
                });
            }

            // Sort key: 1000 for an unlockable, unlocked entry, minus UnlockValue, highest first.
            // An unlocked entry with UnlockValue 5 scores 995 and comes before a locked one with
            // UnlockValue 2, which scores -2; within each group lower unlock values come first.
            foreach(ProfileSelectionData data in shownSelectionData.OrderByDescending(d => (ProfileSelectionObject.IsUnlockable(d) && ProfileSelectionObject.IsUnlocked(d) ? 1000 : 0) - d.UnlockValue))
            {
                ProfileSelectionObject selection = Instantiate(selectionPrefab, selectionAnchor);
                // An entry whose UpdateWithData returns false is destroyed and not tracked.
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
