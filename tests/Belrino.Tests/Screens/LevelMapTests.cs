/*
 * Drives the level map from the title screen through Startup taps and reads Startup.Screen as a
 * scene name followed by the open popups in brackets. EnterCityMap sets up a fresh data folder and
 * optionally stores saved progress in PlayerPrefs under "UserProgress". It can also replace the
 * Paris_levels prefab, and it makes both changes before the scene loads. The tests cover button
 * locks and stars, starting a level from the play popup and coming back, the end message after the
 * last world, and a gate ticket's effect.
 */
using System;
using System.Linq;
using System.Reflection;
using Belrino.Mahjong;
using I2.Loc;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Screens
{
    /// <summary>
    /// The city map reached from the title: its level buttons show the progress, and a level opens the
    /// play popup that starts it.
    /// </summary>
    [Collection("Engine")]
    public class LevelMapTests : IDisposable
    {
        public void Dispose()
        {
            Belrino.Tests.Data.DataFrameworkSetup.Stop();
        }

        /// <summary>
        /// From the title to the city map, as the player taps; cityMap replaces the world bundle's map, progress the saved one.
        /// </summary>
        private static void EnterCityMap(Func<GameObject> cityMap = null, string progress = null)
        {
            Startup.Setup(PopupManagerTests.DataFolder(), Belrino.Tests.Data.DataFrameworkSetup.NewFolder("levelmap"));
            if (progress != null)
            {
                PlayerPrefs.SetString("UserProgress", progress);
            }
            if (cityMap != null)
            {
                Engine.RegisterPrefab("Paris_levels", cityMap);
            }
            Engine.LoadScene(Startup.FirstScene);
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");
            // StartsWith is used because a popup may already be listed after the scene name.
            Assert.StartsWith("LevelMap", Startup.Screen());
        }

        [Fact]
        public void TheCityMapShowsLockedLevelsAndStarsAndALevelStartsFromItsPlayPopupAndReturns()
        {
            EnterCityMap();
            // Sorting by absolute level number puts level 1 at index 0 and level 2 at index 1.
            var buttons = UnityEngine.Object.FindObjectsOfType<LevelButton>().OrderBy(b => b.Data.AbsoluteLevelNumber).ToArray();
            Assert.True(buttons[0].Interactable, "level 1 unlocked");
            Assert.False(buttons[1].Interactable, "level 2 locked");

            // A win recorded with 2 as its second argument lights the first two of the button's
            // three stars.
            DataFramework.Instance.UserData.Progress.Worlds[0].Levels[0].Won(1000, 2, 1);
            Assert.Equal(new[] { true, true, false }, buttons[0].StarImages.Select(s => s.activeSelf));

            Assert.True(Startup.TapWhenThere("Level1/button"), "Level1/button");
            Assert.EndsWith("[PopupPlay]", Startup.Screen());
            var playPopup = UnityEngine.Object.FindObjectOfType<PopupPlay>();
            // The expected label is the localized button_level format filled in with 1.
            var levelText = string.Format(ScriptLocalization.Get("button_level"), 1);
            Assert.Contains(levelText, playPopup.GetComponentsInChildren<TMPro.TMP_Text>(true).Select(t => t.text));

            playPopup.OnPlay();
            Startup.Run(2f);
            Assert.Equal("GameBoard []", Startup.Screen());
            Assert.Equal(1, DataFramework.Instance.ScreenObserver.CurrentPlayedAbsoluteLevelNumber);

            // Leaving with a loss and empty progress returns to the level map with no popup open.
            UnityEngine.Object.FindObjectOfType<LevelMapBehaviour>().LeaveLevel(LeaveLevelType.Lose, new UserProgress.ProgressStruct());
            Startup.Run(2f);
            Assert.Equal("LevelMap []", Startup.Screen());
        }

        [Fact]
        public void UnlockingTheWorldAfterTheLastShowsTheEndOnTheWorldMapAndItsSignReopensTheCity()
        {
            // In the last of the shipped worlds, unlocked by Paris' last level and its ticket to the next city.
            EnterCityMap(progress: "{\"maxWorld\":\"1\",\"world.0.level.2.maxscore\":\"300\",\"world.0.collection.nextWorldClaimed\":\"True\"}");
            Assert.Equal("LevelMap [PopupRateMe]", Startup.Screen());
            PopupManager.Instance.ClosePU(false);
            var levelMap = UnityEngine.Object.FindObjectOfType<LevelMapBehaviour>();
            // Applying a won level that unlocks a new world leads, after 4 s, to the world map
            // with the end message.
            levelMap.ApplyProgress(new UserProgress.ProgressStruct { NewWorldUnlocked = true }, LeaveLevelType.Win);
            Startup.Run(4f);

            Assert.Equal("WorldMap [PopupMessage]", Startup.Screen());
            Assert.Contains(ScriptLocalization.Get("pu_message_theEnd"),
                UnityEngine.Object.FindObjectOfType<PopupMessage>().GetComponentsInChildren<TMPro.TMP_Text>(true).Select(t => t.text));

            PopupManager.Instance.ClosePU(false);
            // Rome's city sign leads back to its level map, and buttons must not be left blocked
            // afterwards.
            Assert.True(Startup.TapWhenThere("CitySign_Rome(Clone)/cityButton"), "Rome's cityButton");
            Assert.Equal("LevelMap []", Startup.Screen());
            Assert.False(ButtonBlockManager.ButtonsBlocked, "ButtonBlockManager.ButtonsBlocked");
        }

        [Fact]
        public void AClaimedGatesTicketFliesInAndTheGateShowsItOnceClosed()
        {
            EnterCityMap();
            var gateTicket = GameObject.Find("Gate1").transform.Find("ticket").gameObject;
            Assert.False(gateTicket.activeSelf);

            // ClaimGateIndex returns the progress that ApplyProgress plays back. After 1.5 s the
            // ticket effect is open and the gate's ticket is still hidden; it shows only once the
            // effect is closed.
            var progress = DataFramework.Instance.UserData.Progress.Worlds[0].Collection.ClaimGateIndex(0);
            UnityEngine.Object.FindObjectOfType<LevelMapBehaviour>().ApplyProgress(progress, LeaveLevelType.None);
            Startup.Run(1.5f);
            Assert.Equal("LevelMap [TicketEffect]", Startup.Screen());
            Assert.False(gateTicket.activeSelf);

            UnityEngine.Object.FindObjectOfType<TicketEffect>().ClosePU(false);
            Startup.Run(0.5f);
            Assert.Equal("LevelMap []", Startup.Screen());
            Assert.True(gateTicket.activeSelf);
        }
    }
}
