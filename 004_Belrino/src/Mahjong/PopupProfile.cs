/*
 * Profile popup that shows the player's avatar and profile name and lets the player edit the name.
 * It also offers a Facebook login button and opens the avatar and tile set popups. The name field
 * is refilled from the stored settings on Awake and on every SettingsChanged event. An edited name
 * has bad-list words removed before it is saved and synced. Popup data arrives through UpdatePopup
 * and is only read when the tile set popup is opened.
 */
using System.Collections.Generic;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class PopupProfile : PopupBase
    {
        [SerializeField]
        private InputField nameInput;

        [SerializeField]
        private GameObject fbButton;

        [SerializeField]
        private InterfaceUserPic avatar;

        [SerializeField]
        private ProfileObservationBubble observationBubble;

        private ProfilePuData data;



        /// <summary>
        /// Keeps the popup data so OpenTilesetPU can forward its levelStarter. The cast needs the
        /// data to be a ProfilePuData.
        /// </summary>
        protected override void UpdatePopup(PopupDataBase newData)
        {
            Assert.IsTrue(newData is ProfilePuData, "data is TileSetsPUData");
            this.data = (ProfilePuData)newData;
        }

        void Awake()
        {
            Assert.IsTrue(fbButton != null, "fbButton != null");
            Assert.IsTrue(nameInput != null, "nameInput != null");
            Assert.IsTrue(observationBubble != null, "observationBubble != null");

            // The edited name is only checked and saved when editing ends, not on each keystroke.
            nameInput.onEndEdit.AddListener(OnNameChanged);

            UpdateProfile();

            // The handler is removed in OnDestroy, and only while DataFramework still reports an
            // instance.
            DataFramework.Instance.UserData.SettingsChanged += OnSettingsChanged;
        }

        void OnDestroy()
        {
            if (!DataFramework.IsNull)
            {
                DataFramework.Instance.UserData.SettingsChanged -= OnSettingsChanged;
            }
        }

        private void UpdateProfile()
        {
            avatar.UpdatePic();
            nameInput.text = DataFramework.Instance.UserData.Settings.ProfileName;
        }

        private void OnSettingsChanged(Dictionary<string, string> dict)
        {
            UpdateProfile();
        }

        public void OpenTilesetPU()
        {
            PopupManager.ShowPU(PopupType.TileSets, OpenFlags.None, new TileSetsPUData { levelStarter = this.data.levelStarter });
        }

        /// <summary>
        /// Each line of the bad word list is removed as a substring wherever it occurs in the name.
        /// For example, "abcb" with the entry "b" becomes "ac". The loop stops once the name is
        /// empty.
        /// </summary>
        private void OnNameChanged(string newName)
        {
            TextAsset bwData = Resources.Load<TextAsset>("BadWordList"); //file should be located "Resources/BadWordList.txt"
            if (bwData != null)
            {
                // Only CRLF line breaks split the entries, and blank lines are dropped.
                var badWords = bwData.text.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries);

                foreach (var b in badWords)
                {
                    if (string.IsNullOrEmpty(newName))
                    {
                        break;
                    }
                    newName = newName.Replace(b, string.Empty);
                }
            }

            // A name that is emptied by the filter, or entered empty, falls back to the stored
            // name, so the stored name is never cleared.
            if (string.IsNullOrEmpty(newName))
            {
                newName = DataFramework.Instance.UserData.Settings.ProfileName;
            }

            nameInput.text = newName;

            // Saves and syncs only when the name really changed, so an edit that ends without a
            // change makes no sync.
            if (!DataFramework.Instance.UserData.Settings.ProfileName.Equals(newName))
            {
                DataFramework.Instance.UserData.Settings.ProfileName = newName;
                DataFramework.Instance.UserData.SyncUserProfile();
            }
        }

        void OnEnable()
        {
            // The button is shown only while Facebook reports no logged-in user, and this is
            // checked each time the popup is enabled.
            fbButton.SetActive(!Facebook.Unity.FB.IsLoggedIn);
        }

        public void OnFbButtonPressed()
        {
            // The button is hidden while the login is pending. Both callbacks passed to Login show
            // it again, and the first one also shows the no-internet error.
            fbButton.SetActive(false);
            DataFramework.Instance.FBHandler.Login(null,
                () =>
                {
                    PopupManager.ShowErrorPU(ErrorType.NoInternetConnection);
                    fbButton.SetActive(true);
                },
                () =>
                {
                    fbButton.SetActive(true);
                });
        }


        public void OnUserPicPressed()
        {
            // The name field is locked while the avatar popup is open. Its onClose unlocks the
            // field and refreshes the observation bubble.
            nameInput.interactable = false;

            PopupManager.ShowPU(
                PopupType.Avatar,
                OpenFlags.None,
                new PopupAvatarsData
                {
                    onClose = () =>
                    {
                        nameInput.interactable = true;
                        observationBubble.ForceUpdate();
                    }
                });
        }


    }
}
