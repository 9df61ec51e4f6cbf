/*
 * Each test opens popups through PopupManager.Instance and checks the stack through
 * GetStackedPopupNames, which gives the open popups' type names joined by commas, or an empty
 * string when none is open. The constructor prepares the shipped data with a "popups" save folder
 * and registers a builder for the FBLikeUs prefab so the auto-popup test can show it; Dispose
 * stops the data framework. The back key is simulated by putting Escape into Input.KeysDown for
 * exactly one Engine.Step. DataFolder is shared with the other screen tests as the path to the
 * repository's data folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Belrino.Mahjong;
using Player;
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Belrino.Tests.Screens
{
    /// <summary>
    /// Popups opening, stacking, closing, the back button and error popups, through PopupManager.
    /// </summary>
    [Collection("Engine")]
    public class PopupManagerTests : IDisposable
    {
        public void Dispose()
        {
            Belrino.Tests.Data.DataFrameworkSetup.Stop();
        }

        /// <summary>
        /// Taken from PopupManager.Instance once Setup has run; every test in this class shows
        /// popups through it.
        /// </summary>
        private readonly PopupManager manager;

        public PopupManagerTests()
        {
            Startup.Setup(DataFolder(), Belrino.Tests.Data.DataFrameworkSetup.NewFolder("popups"));
            // When the game loads "Popups/FBLikeUs", the engine builds a root object carrying a
            // PopupFbLikeUs component.
            Engine.RegisterPrefab("Popups/FBLikeUs", () => Engine.BuildRoot(typeof(PopupFbLikeUs)));
            manager = PopupManager.Instance;
        }

        [Fact]
        public void AnErrorPopupStacksOnTopAndTheBackButtonClosesOnlyIt()
        {
            // Set only by the YesNo popup's first option; the test ends by calling that option to
            // show the popup under the error still works.
            bool yes = false;
            var yesNo = (PopupYesNo)manager.ShowPU(PopupType.YesNo, OpenFlags.None, new YesNoData
            {
                onOption1 = () => yes = true,
                onOption2 = () => { }
            });
            // The error popup is shown while the YesNo popup is open, so it stacks on top.
            manager.ShowErrorPU(ErrorType.NoInternetConnection);
            var message = UnityEngine.Object.FindObjectOfType<PopupMessage>();

            Assert.Equal("PopupYesNo,PopupMessage", manager.GetStackedPopupNames());
            // The message popup's texts, inactive ones included, must contain the localized string
            // mapped to this error type in ErrorMessages.
            Assert.Contains(ScriptLocalization.Get(PopupMessage.ErrorMessages[ErrorType.NoInternetConnection]),
                message.GetComponentsInChildren<TMP_Text>(true).Select(t => t.text));

            Engine.Step();
            // Escape is held for one step and then cleared, so no later frame sees the key still
            // down.
            Input.KeysDown.Add(KeyCode.Escape);
            Engine.Step();
            Input.KeysDown.Clear();
            // The press blocks the buttons for two frames (a static state that outlives this world).
            Startup.Run(0.1f);

            // Only the top popup has closed. The message's object is deactivated rather than
            // destroyed, so the reference taken above still works.
            Assert.Equal("PopupYesNo", manager.GetStackedPopupNames());
            Assert.False(message.gameObject.activeSelf);
            yesNo.OnOption1();
            Assert.True(yes);
        }

        [Fact]
        public void AnAutoPopupShowsOnceAndWaitsOutItsLevelCooldown()
        {
            // A single "start" group with two startup popups: FBLikeUs from level 1 with a
            // one-level cooldown, and RateMe only from level 2. A new player therefore qualifies
            // only for FBLikeUs.
            DataFramework.Instance.GameConfig.GameConfiguration.popupConfiguration = new AutoPopupLogic.AutoPopupConfigurationWrapper
            {
                groups = new List<AutoPopupLogic.GroupWrapper>
                {
                    new AutoPopupLogic.GroupWrapper
                    {
                        name = "start",
                        popups = new List<AutoPopupLogic.PopupWrapper>
                        {
                            new AutoPopupLogic.PopupWrapper
                            {
                                name = "FBLikeUs", priority = 1, minimumLevel = 1, showOnStartup = true, cooldownLevels = 1,
                                fbConnectStatus = "Irrelevant", fbFriendsRequired = "Irrelevant"
                            },
                            new AutoPopupLogic.PopupWrapper
                            {
                                name = "RateMe", priority = 1, minimumLevel = 2, showOnStartup = true,
                                fbConnectStatus = "Irrelevant", fbFriendsRequired = "Irrelevant"
                            }
                        }
                    }
                }
            };
            Startup.Run(0.1f);
            // The auto popups are requested while the observer reports the level map as the
            // current screen.
            DataFramework.Instance.ScreenObserver.Current = global::Belrino.Mahjong.Screens.LevelMap;

            manager.AutoPopupManager.ShowAutoPopups(AutoPopupStartCondition.AfterAppStart);
            Startup.Run(0.1f);
            Assert.Equal("PopupFbLikeUs", manager.GetStackedPopupNames());
            // Liking is what writes the two PlayerPrefs keys checked below.
            UnityEngine.Object.FindObjectOfType<PopupFbLikeUs>().Like();

            // Shown at level 1 with a cooldown of one level, it may show again from level 2 on.
            Assert.Equal(2, PlayerPrefs.GetInt("start-FBLikeUs-CooldownLevels"));
            // The confirmation is stored as the running app version.
            Assert.Equal(Application.version, PlayerPrefs.GetString("FBLikeUs-Confirmed"));
            manager.AutoPopupManager.ShowAutoPopups(AutoPopupStartCondition.AfterAppStart);
            Startup.Run(0.1f);
            // The second request finds nothing to show: FBLikeUs is still within its cooldown, and
            // RateMe needs level 2.
            Assert.Equal(string.Empty, manager.GetStackedPopupNames());
        }

        [Fact]
        public void ClearStackClosesTheOpenPopupsAndRunsTheirCloseActions()
        {
            // Set by the first message's afterClose action, which ClearStack has to run.
            bool afterClose = false;
            manager.ShowPU(PopupType.Message, OpenFlags.None, new MessageData
            {
                messageType = PopupMessageType.Notice,
                uniqueMessage = "first",
                afterClose = () => afterClose = true
            });

            // ClearStack closes the open message popup before the YesNo popup is shown, so only
            // YesNo is left on the stack.
            manager.ShowPU(PopupType.YesNo, OpenFlags.ClearStack, new YesNoData { onOption1 = () => { }, onOption2 = () => { } });

            Assert.True(afterClose);
            Assert.Equal("PopupYesNo", manager.GetStackedPopupNames());
        }

        internal static string DataFolder()
        {
            // RepoFile resolves this path inside the repository, so the tests read the game's own
            // data folder.
            return Belrino.Tests.Data.DataFrameworkSetup.RepoFile("004_Belrino/Data");
        }
    }
}
