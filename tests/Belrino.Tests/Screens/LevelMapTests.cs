using System;
using System.IO;
using System.Linq;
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
    public class LevelMapTests
    {
        public LevelMapTests()
        {
            Startup.Setup(DataFolder(), Path.Combine(Path.GetTempPath(), "belrino-levelmap-" + Guid.NewGuid().ToString("N")));
            Engine.LoadScene(Startup.FirstScene);
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");
            Assert.StartsWith("LevelMap", Startup.Screen());
        }

        [Fact]
        public void TheCityMapShowsLockedLevelsAndStarsAndALevelOpensItsPlayPopup()
        {
            var buttons = UnityEngine.Object.FindObjectsOfType<LevelButton>().OrderBy(b => b.Data.AbsoluteLevelNumber).ToArray();
            Assert.True(buttons[0].Interactable, "level 1 unlocked");
            Assert.False(buttons[1].Interactable, "level 2 locked");

            DataFramework.Instance.UserData.Progress.Worlds[0].Levels[0].Won(1000, 2, 1);
            Assert.Equal(new[] { true, true, false }, buttons[0].StarImages.Select(s => s.activeSelf));

            Assert.True(Startup.TapWhenThere("Level1/button"), "Level1/button");
            Assert.EndsWith("[PopupPlay]", Startup.Screen());
            var levelText = string.Format(ScriptLocalization.Get("button_level"), 1);
            Assert.Contains(levelText, UnityEngine.Object.FindObjectOfType<PopupPlay>().GetComponentsInChildren<TMPro.TMP_Text>(true).Select(t => t.text));
        }

        [Fact]
        public void UnlockingTheWorldAfterTheLastReturnsToTheWorldMapWithTheEndNoticeAndTheSignReopensTheCity()
        {
            var levelMap = UnityEngine.Object.FindObjectOfType<LevelMapBehaviour>();
            levelMap.ApplyProgress(new UserProgress.ProgressStruct { NewWorldUnlocked = true }, LeaveLevelType.Win);
            Startup.Run(4f);

            Assert.Equal("WorldMap [PopupMessage]", Startup.Screen());
            Assert.Contains(ScriptLocalization.Get("pu_message_theEnd"),
                UnityEngine.Object.FindObjectOfType<PopupMessage>().GetComponentsInChildren<TMPro.TMP_Text>(true).Select(t => t.text));

            PopupManager.Instance.ClosePU(false);
            Assert.True(Startup.TapWhenThere("cityButton"), "cityButton");
            Startup.Run(2f);
            Assert.StartsWith("LevelMap", Startup.Screen());
        }

        private static string DataFolder()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            while (!File.Exists(Path.Combine(dir.FullName, "Belrino.sln")))
            {
                dir = dir.Parent;
            }
            return Path.Combine(dir.FullName, "004_Belrino", "Data");
        }
    }
}
