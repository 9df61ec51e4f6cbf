/*
 * Each test drives the menu pages by simulated taps and checks what the store, leaderboard and
 * social pages show, reading their private UI fields through HudTests.Get. The constructor
 * prepares the shipped data with a "pages" save folder, loads the first scene and taps the title's
 * play button, so every test starts on the city map with the bottom bar already found. Dispose
 * stops the data framework so the next test's Setup starts over. The "Engine" collection keeps
 * these tests from running in parallel with the other screen tests, which also drive the static
 * Engine and Startup.
 */
using System;
using Belrino.Mahjong;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Screens
{
    /// <summary>
    /// The menu pages beside the city map, reached by taps on the player's bottom bar and HUD: the store, the
    /// leaderboard and the social page.
    /// </summary>
    [Collection("Engine")]
    public class PagesTests : IDisposable
    {
        public void Dispose()
        {
            // Stops the framework started by the constructor's Setup before the next test sets up
            // again.
            Belrino.Tests.Data.DataFrameworkSetup.Stop();
        }

        private readonly BottomUi bottomUi;

        /// <summary>On the city map of a fresh install, with the menu scene's bottom bar.</summary>
        public PagesTests()
        {
            // DataFolder is the repository's shipped data; NewFolder("pages") gives this class its
            // own save folder.
            Startup.Setup(PopupManagerTests.DataFolder(), Belrino.Tests.Data.DataFrameworkSetup.NewFolder("pages"));
            Engine.LoadScene(Startup.FirstScene);
            // The bottom bar is looked up only after this tap, once the city map has been entered.
            Tap("playButtonObject");
            bottomUi = UnityEngine.Object.FindObjectOfType<BottomUi>();
        }

        private static void Tap(string name)
        {
            // TapWhenThere returns false when the named object never became tappable; the name is
            // passed as the message so a failure shows which tap missed.
            Assert.True(Startup.TapWhenThere(name), name);
        }

        [Fact]
        public void TheGoldCounterOpensTheStoreAtItsGoldAndTheSpinAndSlotsButtonsToastWhyTheyAreLocked()
        {
            var store = UnityEngine.Object.FindObjectOfType<PageStore>();
            // The gold items are moved down to y -400, so after the tap the store should have
            // scrolled its content up by 400 to bring them into view.
            var goldItems = (RectTransform)((Component)HudTests.Get(store, "goldItems")).transform;
            goldItems.anchoredPosition = new Vector2(0f, -400f);

            // The HUD's first counter is the gold's.
            Tap("InterfaceCurrency/button#1");
            // Opening the store slides the page content left by the store's width, so x is
            // compared with -Width to three decimals.
            var content = (RectTransform)HudTests.Get(bottomUi, "pageContent");
            Assert.Equal(-store.Width, content.anchoredPosition.x, 3);
            Assert.Equal(400f, ((RectTransform)HudTests.Get(store, "scrollContent")).anchoredPosition.y);

            // One toast object and one text field are shared by both locked buttons, so the second
            // tap replaces the first message.
            var toast = (GameObject)HudTests.Get(store, "toast");
            var toastText = (TMP_Text)HudTests.Get(store, "toastText");
            Tap("InterfaceSpinButton/spinButton");
            Assert.True(toast.activeSelf, "toast shown");
            // The spin button's toast is the localized internet message.
            Assert.Equal(I2.Loc.ScriptLocalization.Get("pa_store_spinInternetToast"), toastText.text);
            Tap("InterfaceSlotsButton/button");
            // The slots toast is the localized minimum-level text, formatted with the argument 1.
            Assert.Equal(string.Format(I2.Loc.ScriptLocalization.Get("pa_store_minLevelSlotsToast"), 1), toastText.text);
            Assert.True(toast.activeSelf, "a new toast starts its time again");
            // One second of run is enough to hide the toast started by the second tap.
            Startup.Run(1f);
            Assert.False(toast.activeSelf, "toast hidden");
        }

        [Fact]
        public void TheTournamentButtonShowsTheLeaderboardWithoutATournamentAndItsRules()
        {
            // The page is found before its button is tapped; IsActive is static and is read
            // without the instance.
            var page = UnityEngine.Object.FindObjectOfType<PageLeaderBoard>();

            Tap("pageLeaderBoardButton");
            Assert.True(PageLeaderBoard.IsActive, "PageLeaderBoard.IsActive");
            // A new player is below the shipped configuration's tournament level.
            Assert.Equal(LeaderboardState.UnderMinLevel, DataFramework.Instance.Leaderboard.State);
            Assert.True(((GameObject)HudTests.Get(page, "blockObject")).activeSelf, "blockObject shown");
            // The block text is the unlock string formatted with the leaderboard's MinLevelNumber.
            Assert.Equal(string.Format(I2.Loc.ScriptLocalization.Get("pa_tournament_unlock"), DataFramework.Instance.Leaderboard.MinLevelNumber), ((TMP_Text)HudTests.Get(page, "blockText")).text);

            Tap("rulesButton");
            // GetStackedPopupNames lists the open popups by type name, joined with commas.
            Assert.Equal("PopupLeaderboardHelp", PopupManager.Instance.GetStackedPopupNames());
            Tap("LeaderboardHelp/CloseButton");
            // Going back to the maps page makes the leaderboard inactive again.
            Tap("PageMapsButton");
            Assert.False(PageLeaderBoard.IsActive, "PageLeaderBoard.IsActive");
        }

        [Fact]
        public void TheSocialPageSavesTheTypedNameEscapedAndLocksItWhileTheAvatarsAreChosen()
        {
            // The page's name field is read before the page is opened.
            var nameInput = (TMP_InputField)HudTests.Get(UnityEngine.Object.FindObjectOfType<PageSocial>(), "nameInput");

            Tap("PageSocialButton");
            Tap("userNameButton");
            // The tap on the Keyboard name followed by text enters "Zoe & Max" into the name field
            // opened by the previous tap.
            Tap(Startup.Keyboard + "Zoe & Max");
            // The stored profile name is URL-escaped while the field shows the raw text; the
            // ampersand and spaces make the two differ.
            Assert.Equal(WWW.EscapeURL("Zoe & Max"), DataFramework.Instance.UserData.Settings.ProfileName);
            Assert.Equal("Zoe & Max", nameInput.text);

            Tap("avatar");
            Assert.Equal("PopupAvatars", PopupManager.Instance.GetStackedPopupNames());
            // The name field stays non-interactable while the avatar popup is on the stack, and
            // the close tap restores it.
            Assert.False(nameInput.interactable, "name locked");
            Tap("Avatar/CloseButton");
            Assert.True(nameInput.interactable, "name unlocked");
        }
    }
}
