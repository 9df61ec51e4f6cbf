using Facebook.Unity;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using I2.Loc;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Represents an item representing and fb Friend on the leaderboard.
    /// </summary>
    public class InterfaceFBItem : LeaderboardRankEntry, IFBFriendItem
    {
        #region members

        /// <summary>
        ///  The star sprites representing the rank.
        /// </summary>
        [SerializeField]
        private GameObject starFrame;

        /// <summary>
        /// The UI-Stars Containing the rank Icons for the entry.
        /// </summary>
        [SerializeField]
        private Image[] stars;

        /// <summary>
        /// The friend invite button.
        /// </summary>
        [SerializeField]
        private GameObject fBButton;

        /// <summary>
        /// The BG-Sprite for the own user.
        /// </summary>
        [SerializeField]
        private Sprite ownBGSprite;

        /// <summary>
        /// Th BG-Sprite for all other users.
        /// </summary>
        [SerializeField]
        private Sprite friendBGSprite;

        /// <summary>
        /// The BG-Image of this item.
        /// </summary>
        [SerializeField]
        private Image background;

        /// <summary>
        /// The profile button of the FBItem.
        /// </summary>
        [SerializeField]
        private Button profileButton;

        /// <summary>
        /// Action to execute, when the invite button was pressed.
        /// </summary>
        private System.Action<string> inviteAction;

        #endregion

        #region properties

        /// <summary>
        /// Gets the fb handler from the dataframe.
        /// </summary>
        private static FBHandler FBHandler
        {
            get
            {
                return DataFramework.Instance.FBHandler;
            }
        }

        /// <summary>
        /// Gets or sets the facebook id of the FB user.
        /// </summary>
        public string FbID
        {
            get;
            set;
        }

        /// <summary>
        /// Sets the user name of the user.
        /// </summary>
        public string UserName
        {
            set
            {
                profileName.text = value;
            }
        }

        /// <summary>
        /// Is executed, when this entry is clicked.
        /// </summary>
        public override void OnEntryClicked()
        {
            FTUEManager.Instance.StepCurrentFTUE<FTUEBase>(new FTUEBaseData() { gameState = FTUEGameState.Interaction });
            base.OnEntryClicked();
        }

        /// <summary>
        /// Sets the profile picture of this user.
        /// </summary>
        public Sprite UserPic
        {
            set
            {
                this.profilePicture.sprite = value;
            }
        }

        #endregion

        #region methods

        /// <summary>
        /// Activates the special invitable mode.
        /// </summary>
        public void ActivateInvitableMode(System.Action<string> inviteAction)
        {
            this.profileButton.interactable = false;

            this.fBButton.gameObject.SetActive(true);
            this.starFrame.SetActive(false);

            this.rankText.enabled = false;
            this.scoreText.enabled = false;

            this.inviteAction = inviteAction;
        }

        /// <summary>
        /// Deactivates the special invitable mode.
        /// </summary>
        public void DeactivateInvitableMode()
        {
            this.profileButton.interactable = true;

            this.fBButton.gameObject.SetActive(false);
            this.starFrame.SetActive(true);

            this.rankText.enabled = true;
            this.scoreText.enabled = true;

            this.inviteAction = null;
        }

        /// <summary>
        /// Called, when this user gets invited.
        /// </summary>
        public void OnFriendButtonPressed()
        {
            FTUEManager.Instance.StepCurrentFTUE<FTUEBase>(new FTUEBaseData() { gameState = FTUEGameState.Interaction });
            Assert.IsTrue(this.inviteAction != null, "inviteAction != null");
            // The FbID must be set before the invite button can be pressed; it is passed to the
            // callback as it stands.
            this.inviteAction(this.FbID);
        }

        /// <summary>
        /// Updates this object with the data.
        /// </summary>
        public void UpdateWithData(RankingEntry data, WorldLevelIndex level)
        {
            // The base update runs first. This method then replaces the background and stars that
            // depend on the level.
            this.UpdateWithData(data, null);

            this.background.sprite = data.isOwn ? this.ownBGSprite : this.friendBGSprite;

            // The level index refers to the current world's level list, so the entry must belong
            // to the world that is loaded now.
            LevelData leveldata = DataFramework.Instance.AssetBundleManager.CurrentWorldData.Levels[level.levelIndex];
            int star = leveldata.GetStarsForScore(data.score);

            // All stars are cleared first so that a reused item never keeps stars from a previous
            // score.
            System.Array.ForEach(this.stars, s =>
            {
                s.enabled = false;
            });

            // The star count must not exceed the length of the stars array, or the loop goes out
            // of bounds. For example, a score worth 3 stars enables elements 0 to 2.
            for (int i = 0; i < star; i++)
            {
                this.stars[i].enabled = true;
            }
        }
        #endregion

        #region MonoBehavior

        /// <summary>
        /// Called, when the Script instance is being loaded.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            Assert.IsTrue(this.starFrame != null, "starFrame != null");
            Assert.IsTrue(this.fBButton != null, "fBButton != null");

            Assert.IsTrue(this.ownBGSprite != null, "ownBGSprite != null");
            Assert.IsTrue(this.friendBGSprite != null, "friendBGSprite != null");
            Assert.IsTrue(this.profileButton != null, "profileButton != null");
        }
        #endregion
    }
}
