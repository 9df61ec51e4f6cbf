using System;
using System.Linq;
using Belrino.Mahjong;
using Player;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Belrino.Tests.Screens
{
    /// <summary>
    /// The menu pages beside the city map, reached through the bottom bar: the store, the leaderboard and the
    /// social page.
    /// </summary>
    [Collection("Engine")]
    public class PagesTests : IDisposable
    {
        public void Dispose()
        {
            Belrino.Tests.Data.DataFrameworkSetup.Stop();
        }

        private readonly BottomUi bottomUi;

        /// <summary>
        /// On the city map, the bottom bar with its pages, as the menu scene would hold it (no field of the scene
        /// refers to it, so nothing builds it yet).
        /// </summary>
        public PagesTests()
        {
            Startup.Setup(PopupManagerTests.DataFolder(), Belrino.Tests.Data.DataFrameworkSetup.NewFolder("pages"));
            Engine.LoadScene(Startup.FirstScene);
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");

            var root = new GameObject("BottomUi");
            root.SetActive(false);
            var maps = new GameObject("PageMaps").AddComponent<PageMaps>();
            HudTests.Set(maps, "levelMap", UnityEngine.Object.FindObjectOfType<LevelMapBehaviour>());
            var menu = UnityEngine.Object.FindObjectOfType<MenuUI>();
            var pages = new UIPageBase[] { maps, menu.PageStore, menu.PageLeaderBoard, Engine.BuildRoot(typeof(PageSocial)).GetComponent<PageSocial>() };
            var content = new GameObject("pageContent");
            content.transform.SetParent(root.transform, false);
            Array.ForEach(pages, p => p.transform.SetParent(content.transform, false));
            bottomUi = root.AddComponent<BottomUi>();
            HudTests.Set(bottomUi, "pageContent", content.transform);
            HudTests.Set(bottomUi, "pages", pages);
            HudTests.Set(bottomUi, "pageButtons", pages.Select(p => new GameObject(p.name + "Button").AddComponent<Button>()).ToArray());
            root.SetActive(true);
            Startup.Run(0.1f);
        }

        [Fact]
        public void TheGoldCounterOpensTheStoreAtItsGoldAndTheSpinAndSlotsButtonsToastWhyTheyAreLocked()
        {
            var store = UnityEngine.Object.FindObjectOfType<PageStore>();
            var gold = Engine.BuildRoot(typeof(InterfaceCurrency)).GetComponent<InterfaceCurrency>();
            var goldItems = (RectTransform)((Component)HudTests.Get(store, "goldItems")).transform;
            goldItems.anchoredPosition = new Vector2(0f, -400f);

            gold.OnCurrencyButtonTriggered();
            Startup.Run(0.5f);
            var content = (RectTransform)HudTests.Get(bottomUi, "pageContent");
            Assert.Equal(-store.Width, content.anchoredPosition.x, 3);
            Assert.Equal(400f, ((RectTransform)HudTests.Get(store, "scrollContent")).anchoredPosition.y);

            var spin = Engine.BuildRoot(typeof(InterfaceSpinButton)).GetComponent<InterfaceSpinButton>();
            var slots = Engine.BuildRoot(typeof(InterfaceSlotsButton)).GetComponent<InterfaceSlotsButton>();
            HudTests.Set(spin, "store", store);
            HudTests.Set(slots, "store", store);
            var toast = (GameObject)HudTests.Get(store, "toast");
            var toastText = (TMP_Text)HudTests.Get(store, "toastText");
            spin.OnPressed();
            Assert.True(toast.activeSelf, "toast shown");
            Assert.Equal(I2.Loc.ScriptLocalization.Get("pa_store_spinInternetToast"), toastText.text);
            Startup.Run(2f);
            slots.OnClick();
            Assert.Equal(string.Format(I2.Loc.ScriptLocalization.Get("pa_store_minLevelSlotsToast"), 8), toastText.text);
            Startup.Run(2f);
            Assert.True(toast.activeSelf, "a new toast starts its time again");
            Startup.Run(1f);
            Assert.False(toast.activeSelf, "toast hidden");
        }

        [Fact]
        public void TheTournamentButtonShowsTheLeaderboardWithoutATournamentAndItsRules()
        {
            Engine.RegisterPrefab("Popups/LeaderboardHelp", () => Engine.BuildRoot(typeof(PopupLeaderboardHelp)));
            var page = UnityEngine.Object.FindObjectOfType<PageLeaderBoard>();

            bottomUi.TournamentButton.onClick.Invoke();
            Startup.Run(0.5f);
            Assert.True(PageLeaderBoard.IsActive, "PageLeaderBoard.IsActive");
            // A new player is below the shipped configuration's tournament level.
            Assert.Equal(LeaderboardState.UnderMinLevel, DataFramework.Instance.Leaderboard.State);
            Assert.True(((GameObject)HudTests.Get(page, "blockObject")).activeSelf, "blockObject shown");
            Assert.Equal(string.Format(I2.Loc.ScriptLocalization.Get("pa_tournament_unlock"), DataFramework.Instance.Leaderboard.MinLevelNumber), ((TMP_Text)HudTests.Get(page, "blockText")).text);

            page.OnRulesClicked();
            Assert.Equal("PopupLeaderboardHelp", PopupManager.Instance.GetStackedPopupNames());
            bottomUi.MapButton.onClick.Invoke();
            Assert.False(PageLeaderBoard.IsActive, "PageLeaderBoard.IsActive");
            Startup.Run(0.1f);
        }

        [Fact]
        public void TheSocialPageSavesTheEditedNameEscapedAndLocksItWhileTheAvatarsAreChosen()
        {
            Engine.RegisterPrefab("Popups/Avatar", () => Engine.BuildRoot(typeof(PopupAvatars)));
            var page = UnityEngine.Object.FindObjectOfType<PageSocial>();
            var nameInput = (TMP_InputField)HudTests.Get(page, "nameInput");

            nameInput.onEndEdit.Invoke("Zoe & Max");
            Assert.Equal(WWW.EscapeURL("Zoe & Max"), DataFramework.Instance.UserData.Settings.ProfileName);
            Assert.Equal("Zoe & Max", nameInput.text);

            page.OnPictureChangePressed();
            Assert.Equal("PopupAvatars", PopupManager.Instance.GetStackedPopupNames());
            Assert.False(nameInput.interactable, "name locked");
            PopupManager.Instance.ClosePU(false);
            Startup.Run(0.5f);
            Assert.True(nameInput.interactable, "name unlocked");
        }
    }
}
