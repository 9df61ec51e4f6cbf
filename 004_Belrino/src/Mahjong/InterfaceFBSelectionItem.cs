using System;
using Facebook.Unity;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Represents an Item for selecting facebook users.
    /// </summary>
    public class InterfaceFBSelectionItem : MonoBehaviour, IFBFriendItem
    {
        #region members

        /// <summary>
        /// The Name of the Player.
        /// </summary>
        [SerializeField]
        private TMP_Text playerName;

        /// <summary>
        /// The Avatar of the Player.
        /// </summary>
        [SerializeField]
        private FBTag avatar;

        /// <summary>
        /// Shows, that this item is selected.
        /// </summary>
        [SerializeField]
        private Image checkMark;

        /// <summary>
        /// The friend that this item represents.
        /// </summary>
        private FBUser friend;
        #endregion

        #region properties

        /// <summary>
        /// Gets or sets a value indicating whether this instance of the
        /// FriendItems is selected.
        /// </summary>
        public bool Selected
        {
            get
            {
                // The selection state is stored only in the check mark's enabled flag. The image
                // and this property must agree.
                return this.checkMark.enabled;
            }

            set
            {
                this.checkMark.enabled = value;
            }
        }

        public string FbID { get; set; }
        /// <summary>
        /// Sets the facebook user name.
        /// </summary>
        public string UserName
        {
            set
            {
                this.playerName.text = value;
            }
        }

        /// <summary>
        /// Gets or sets the action that is being executed, when this friend is selected.
        /// </summary>
        public Action SelectionCallback
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the profile picture.
        /// </summary>
        public Sprite UserPic
        {
            set
            {
                this.avatar.SwapPicture(value);
            }
        }

        #endregion

        /// <summary>
        /// Called, when this friend is selected / deselected.
        /// </summary>
        public void OnClick()
        {
            Assert.IsTrue(this.SelectionCallback != null, "SelectionCallback != null");

            // The state is flipped before the callback runs, so the callback sees the new
            // selection.
            this.Selected = !this.Selected;

            this.SelectionCallback();
        }

        #region MonoBehavior

        /// <summary>
        /// Begin method to save the  Mono - Startup.
        /// </summary>
        private void Awake()
        {
            Assert.IsTrue(this.playerName != null, "playerName != null");
            Assert.IsTrue(this.avatar != null, "avatar != null");
            Assert.IsTrue(this.checkMark != null, "checkMark != null");
        }

        #endregion MonoBehavior

        /// <summary>
        /// Registers all events required for updating the modal.
        /// </summary>
        public void RegisterEvents(FBUser friend)
        {
            // Only the last friend registered is unsubscribed in OnDestroy. Handlers on an earlier
            // friend stay attached.
            this.friend = friend;
            // Removing the handlers before adding them stops repeated registration from
            // subscribing twice.
            friend.FirstNameChanged -= OnNameChanged;
            friend.PictureChanged -= OnImageChanged;

            friend.FirstNameChanged += OnNameChanged;
            friend.PictureChanged += OnImageChanged;
        }

        /// <summary>
        /// Handles the name change.
        /// </summary>
        private void OnNameChanged(string value)
        {
            UserName = value;
        }

        /// <summary>
        /// Handles the profile image change.
        /// </summary>
        private void OnImageChanged(Sprite value)
        {
            UserPic = value;
        }

        /// <summary>
        /// Handles the destroy.
        /// </summary>
        private void OnDestroy()
        {
            if (friend != null)
            {
                friend.FirstNameChanged -= OnNameChanged;
                friend.PictureChanged -= OnImageChanged;
            }
        }
    }
}
