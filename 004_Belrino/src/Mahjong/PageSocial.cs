/*
 * Drives the social and profile page: editing and syncing the profile name, opening avatar and
 * frame popups, showing the Facebook login button while logged out, and listing Facebook friends
 * by golden stars. Awake wires up the name field, the settings events and the Facebook events, and
 * OnDestroy removes those handlers. KeepClientName is true while the page is scrolled in, so a
 * settings change does not overwrite a name being typed. lateSync holds back the server sync of a
 * name edited as the app loses focus until focus returns.
 */
using Facebook.Unity;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using TMPro;
using System;
using System.Collections.Generic;

using Belrino.Extension;
using Button = Belrino.UI.Button;

namespace Belrino.Mahjong
{
    public class PageSocial : UIPageBase
    {
        /// <summary>
        /// Public static flag, true from scroll in to scroll out; while it is set, UpdateProfile
        /// leaves the name field alone.
        /// </summary>
        public static bool KeepClientName { get; private set; }

        private static FBHandler FBHandler { get { return DataFramework.Instance.FBHandler; } }
        private static NetworkReachabilityChecker RChecker { get { return DataFramework.Instance.NetworkReachabilityChecker; } }

	    protected override int MinAbsLevel
	    {
		    // One above the absolute level index of the ProfileFTUE level.
		    get { return UIPageBase.GameConfig.Worlds.GetAbsoluteLevelIndex(Mahjong.FTUEManager.Instance.GetLevelIndex<ProfileFTUE>()) + 1; }
	    }

        // Text that gets displayed under the page title if the level requirement is not fulfilled
        protected override string BlockText
        {
            get
            {
                // The unlock text gets MinAbsLevel as its format argument.
                return string.Format(ScriptLocalization.Get("pa_social_unlock"), MinAbsLevel);
            }
        }

        /// <summary>
        /// When focus is lost while the shown name differs from the stored one, lateSync is set,
        /// which stops OnNameChanged from syncing to the server. On regaining focus the flag is
        /// cleared and the name goes through OnNameChanged again, which can now sync.
        /// </summary>
        private void OnApplicationFocus(bool focus)
        {
            if (focus)
            {
                if (lateSync)
                {
                    lateSync = false;
                    OnNameChanged(nameText.text);
                }
            }
            else
            {
                if (nameText.text != UserData.Settings.ProfileName)
                    lateSync = true;
            }
        }

        public override void OnScreenScrolledIn()
        {
            // Setting KeepClientName protects the typed name; a running profile tutorial is
            // stepped with the user name button as its target.
            KeepClientName = true;

            // Check for FTUE Steps
            if (FTUEManager.IsRunningFTUE<ProfileFTUE>())
                FTUEManager.StepCurrentFTUE<ProfileFTUE>(new ProfileFTUEData {tilesetButton = userNameButton});
        }

        public override void OnScreenScrolledOut()
        {
            KeepClientName = false;
        }

        // Initialization
        protected override void Awake()
        {
            Assert.IsTrue(nameInput != null);
            Assert.IsTrue(fbButton != null);
            Assert.IsTrue(avatar != null);
            Assert.IsTrue(friendProfileContainerPrefab != null);
            Assert.IsTrue(friendsAnchor != null);
            Assert.IsTrue(lowerButtonsAnchor != null);
            Assert.IsTrue(contentRect != null);
            Assert.IsTrue(userNameButton != null);

            base.Awake();

            nameInput.onEndEdit.AddListener(OnNameChanged);
            UpdateProfile();
            UserData.SettingsChanged += OnSettingsChanged;
            FBHandler.FriendsUpdated += OnFriendsUpdated;
            FBHandler.LoggedInChanged += OnLoginChanged;
            // Applies the current login state right away rather than waiting for LoggedInChanged.
            OnLoginChanged(FB.IsLoggedIn, false);
        }

        protected override void Start()
        {
            base.Start();

            // When already logged in, asks the handler to raise FriendsUpdated so the friend list
            // gets filled.
            if (FB.IsLoggedIn)
                FBHandler.FireFriendsUpdated();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            // Handlers are removed only while DataFramework still exists, because its properties
            // are needed to reach the events.
            if (!DataFramework.IsNull)
            {
                UserData.SettingsChanged -= OnSettingsChanged;
                FBHandler.FriendsUpdated -= OnFriendsUpdated;
                FBHandler.LoggedInChanged -= OnLoginChanged;
            }
        }

        private void UpdateProfile()
        {
            avatar.UpdatePic();

            // The name field shows the stored name unescaped and cut at the first zero-width
            // space, unless KeepClientName is set.
            if(!KeepClientName)
                nameInput.text = WWW.UnEscapeURL(UserData.Settings.ProfileName).Split('\u200B')[0];
        }

        private void OnSettingsChanged(Dictionary<string, string> dict)
        {
            UpdateProfile();
        }        

        private void OnLoginChanged(bool value, bool onInit)
        {
            // The Facebook button shows only while logged out.
            fbButton.SetActive(!value);
        }

        /// <summary>
        /// Rebuilds the friend rows. The list is copied before sorting, so the caller's list keeps
        /// its order, and is sorted by golden stars, highest first. Each row sits at row ×
        /// spacingBetweenFriends. Beyond three rows the lower buttons move by the extra rows and
        /// the content height changes by 100 times that, so five friends give deltaY = 2 ×
        /// spacingBetweenFriends.
        /// </summary>
        private void OnFriendsUpdated(List<FBUser> friends)
        {
            friendsAnchor.ClearChildren();
            var entries = new List<FBUser>(friends);
            entries.Sort((a, b) => b.GoldenStars.CompareTo(a.GoldenStars));

            int row = 0;
            foreach (var entry in entries)
            {
                var rankingElement = Instantiate(friendProfileContainerPrefab, friendsAnchor.transform, false);
                rankingElement.UpdateWithData(entry);
                rankingElement.transform.SetLocalY(row++ * spacingBetweenFriends);
            }

            float deltaY = Math.Max(0, row - 3) * spacingBetweenFriends;
            lowerButtonsAnchor.transform.SetLocalY(minimumLowerButtonOffset + deltaY);
            contentRect.sizeDelta = new Vector2(contentRect.sizeDelta.x, baseViewportSize + (- deltaY) * 100);
        }

        /// <summary>
        /// Empty input restores the stored name by clearing KeepClientName just for the
        /// UpdateProfile call. Otherwise a changed name is stored URL-escaped and synced only when
        /// no late sync is pending and the network was last seen as reachable.
        /// </summary>
        private void OnNameChanged(string newName)
        {
            if (!string.IsNullOrEmpty(newName))
            {
                nameInput.text = newName;

                if (!UserData.Settings.ProfileName.Equals(newName))
                {
                    var escapedUrl = WWW.EscapeURL(newName);
                    UserData.Settings.ProfileName = escapedUrl;
                    if (!lateSync && RChecker.LastState != NetworkReachability.NotReachable)
                        UserData.SyncUserProfile(escapedUrl);
                }
            }
            else
            {
                KeepClientName = false;
                UpdateProfile();
                KeepClientName = true;
            }
        }

        private void UpdateBubbles()
        {
            // Makes each observation bubble refresh after an avatar or frame popup closes.
            Array.ForEach(observationBubbles, b => b.ForceUpdate());
        }

        public void OnInputPressed()
        {
            // While offline, name editing is refused with an error popup.
            if (RChecker.LastState == NetworkReachability.NotReachable)
                PopupManager.Instance.ShowErrorPU(ErrorType.NoInternetConnection);
            else
            {
                nameInput.interactable = true;
                nameInput.ActivateInputField();
            }
        }

        // Button callback
        public void OnFbButtonPressed()
        {
            FBHandler.Login(null, null, null);
        }

        public void OnPictureChangePressed()
        {
            // The name field is locked while the popup is open, then unlocked with a bubble
            // refresh when it closes.
            nameInput.interactable = false;
            PopupManager.ShowPU(PopupType.Avatar, OpenFlags.None, new PopupBase.PopupDataBase
            {
                onClose = () =>
                {
                    UpdateBubbles();
                    nameInput.interactable = true;
                },
                Data = "workaround"
            });
        }

        public void OnFrameChangePressed()
        {
            nameInput.interactable = false;
            PopupManager.ShowPU(PopupType.Frames, OpenFlags.None, new PopupBase.PopupDataBase
            {
                onClose = () =>
                {
                    UpdateBubbles();
                    nameInput.interactable = true;
                },
                Data = "workaround"
            });
        }

        public void OmAskForPressed()
        {
            // When logged out, login runs first: its first callback opens the ask-friends popup
            // and its second shows the no connection error.
            if (FB.IsLoggedIn)
                PopupManager.ShowPU(PopupType.AskFriends, OpenFlags.None, null);
            else
            {
                FBHandler.Login(new Action(() => PopupManager.ShowPU(PopupType.AskFriends, OpenFlags.None, null)),
                    new Action(() => PopupManager.ShowErrorPU(ErrorType.NoInternetConnection)), null);
            }
        }

        public void OnInvitePressed()
        {
            // Same login-first pattern as OmAskForPressed, for the invite popup.
            if (FB.IsLoggedIn)
            {
                PopupManager.ShowPU(PopupType.FBInvite, OpenFlags.None, null);
            }
            else
            {
                FBHandler.Login(new Action(() => PopupManager.ShowPU(PopupType.FBInvite,
                        OpenFlags.None, null)),
                    new Action(() => PopupManager.ShowErrorPU(ErrorType.NoInternetConnection)), null);
            }
        }

        // Internals
        [SerializeField]
        private TMP_InputField nameInput;
        [SerializeField]
        private GameObject fbButton;
        [SerializeField]
        private InterfaceUserPic avatar;
        [SerializeField]
        private ProfileObservationBubble[] observationBubbles;
        [SerializeField]
        private FriendProfileContainer friendProfileContainerPrefab;
        [SerializeField]
        private GameObject friendsAnchor;
        [SerializeField]
        private GameObject lowerButtonsAnchor;
        [SerializeField]
        private RectTransform contentRect;
        [SerializeField]
        private float baseViewportSize;
        [SerializeField]
        private float spacingBetweenFriends;
        [SerializeField]
        private float minimumLowerButtonOffset;

        [SerializeField]
        private Button userNameButton;
        [SerializeField]
        private TMP_Text nameText;

        /// <summary>
        /// Set while a name edit waits for focus to return before syncing.
        /// </summary>
        private bool lateSync;
    }
}
