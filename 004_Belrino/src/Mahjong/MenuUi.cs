/*
 * Holds the inspector references for the main menu: its transition, shop and souvenir objects,
 * feature buttons, tileset, leaderboard and store pages, settings toggle, and a Text used as an
 * input blocker. Other code reads them through read-only properties; nothing here sets them at
 * runtime. Awake asserts most of the references, but pageStore and settingsButton are not checked.
 * SetUIBlock only flips the blocker's enabled flag.
 */
using CommandLibrary;
using Spine.Unity;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class MenuUI : MonoBehaviour
    {
        #region Singleton

        /// <summary>
        /// Reads through the DataFramework singleton on every access rather than caching the value.
        /// </summary>
        private static ScreenObserver ScreenObserver
        {
            get { return DataFramework.Instance.ScreenObserver; }
        }

        #endregion

        public InterfaceTransition Transition
        {
            get { return transition; }
        }

        /// <summary>
        /// Exposed as a GameObject rather than a Button, unlike the feature buttons below.
        /// </summary>
        public GameObject ShopButton
        {
            get { return shopButton; }
        }

        public GameObject SouvenirButton
        {
            get { return souvenirButton; }
        }

        public Button StoreButton
        {
            get { return storeButton; }
        }

        public Button TournamentButton
        {
            get { return tournamentButton; }
        }

        public Button SocialButton
        {
            get { return socialButton; }
        }

        public Button TilesetsButton
        {
            get { return tilesetsButton; }
        }

        public Button ChallengesButton
        {
            get { return challengesButton; }
        }

        public Button LandmarksButton
        {
            get { return landmarksButton; }
        }

        public PageTilesets PageTilesets
        {
            get { return pageTilesets; }
        }

        public PageStore PageStore
        {
            get { return pageStore; }
        }

        public PageLeaderBoard PageLeaderBoard
        {
            get { return pageLeaderBoard; }
        }

        public InterfaceSettingsButton SettingsButton
        {
            get { return settingsButton; }
        }

        /// <summary>
        /// A Text component, so blocking is tied to that component's enabled state rather than its
        /// GameObject.
        /// </summary>
        public Text UIBlocker
        {
            get { return uiBlocker; }
        }

        [SerializeField] private InterfaceTransition transition;
        [SerializeField] private GameObject souvenirButton;
        [SerializeField] private GameObject shopButton;
        [SerializeField] private Text uiBlocker;

        [SerializeField] private Button storeButton;
        [SerializeField] private Button tournamentButton;
        [SerializeField] private Button challengesButton;
        [SerializeField] private Button tilesetsButton;
        [SerializeField] private Button socialButton;

        [SerializeField] private Button landmarksButton;

        [SerializeField] private PageTilesets pageTilesets;
        [SerializeField] private PageLeaderBoard pageLeaderBoard;
        [SerializeField] private PageStore pageStore;
        [SerializeField] private InterfaceSettingsButton settingsButton;

        public void SetUIBlock(bool isBlocking)
        {
            // Leaves the GameObject's active state unchanged; an unassigned uiBlocker throws here.
            UIBlocker.enabled = isBlocking;
        }

        private void Awake()
        {
            // UnityEngine.Assertions calls are compiled in only when UNITY_ASSERTIONS is defined,
            // so release builds skip these checks.
            Assert.IsTrue(transition != null, "transition != null");
            Assert.IsTrue(souvenirButton != null, "souvenirButton != null");
            Assert.IsTrue(uiBlocker != null, "uiBlocker != null");
            Assert.IsTrue(shopButton != null, "shopButton != null");
            Assert.IsTrue(storeButton != null, "storeButton != null");
            Assert.IsTrue(tournamentButton != null, "tournamentButton != null");
            Assert.IsTrue(challengesButton != null, "challengesButton != null");
            Assert.IsTrue(tilesetsButton != null, "tilesetsButton != null");
            Assert.IsTrue(landmarksButton != null, "landmarksButton != null");
            Assert.IsTrue(socialButton != null, "socialButton != null");
            Assert.IsTrue(pageTilesets != null, "pageTilesets != null");
            Assert.IsTrue(pageLeaderBoard != null, "pageLeaderBoard != null");
        }
    }
}
