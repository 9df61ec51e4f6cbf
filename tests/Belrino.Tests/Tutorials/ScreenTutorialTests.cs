using System;
using System.IO;
using Belrino.Mahjong;
using Belrino.Tests.Data;
using Belrino.Tests.Screens;
using LitJson;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Tutorials
{
    /// <summary>
    /// Tutorials that their screens start and step: the world unlock on the world map, the
    /// tournament on the bottom bar and the leaderboard page.
    /// </summary>
    [Collection("Engine")]
    public class ScreenTutorialTests : IDisposable
    {
        public void Dispose()
        {
            DataFrameworkSetup.Stop();
        }

        [Fact]
        public void TheWorldUnlockTutorialPointsAtTheNextCitysSignWhoseTapSavesItAndOpensThatCity()
        {
            Startup.Setup(PopupManagerTests.DataFolder(), DataFrameworkSetup.NewFolder("worldunlock"));
            Engine.LoadScene(Startup.FirstScene);
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");

            UnityEngine.Object.FindObjectOfType<LevelMapBehaviour>().ApplyProgress(new UserProgress.ProgressStruct { NewWorldUnlocked = true }, LeaveLevelType.Win);
            Startup.Run(6f);
            var manager = FTUEManager.Instance;
            Assert.Equal("WorldMap []", Startup.Screen());
            Assert.True(manager.IsRunningFTUE<WorldUnlockedFTUE>(), "WorldUnlockedFTUE running");
            Assert.False(manager.BlockEverything, "manager.BlockEverything");

            Assert.True(Startup.TapWhenThere("FTUEClickArea"), "FTUEClickArea");
            Startup.Run(2f);
            Assert.True(manager.HasPlayedFTUE<WorldUnlockedFTUE>(), "WorldUnlockedFTUE played");
            Assert.False(manager.IsRunningFTUE<WorldUnlockedFTUE>(), "WorldUnlockedFTUE running");
            Assert.Equal("LevelMap []", Startup.Screen());
            Assert.Equal("Rome", DataFramework.Instance.AssetBundleManager.CurrentWorldName);
        }

        [Fact]
        public void TheTournamentTutorialFollowsTheStartPopupToTheLeaderboardAndItsInfoButton()
        {
            Startup.Setup(PopupManagerTests.DataFolder(), DataFrameworkSetup.NewFolder("tournament"));
            // A running tournament open from the first level, as the server delivered it earlier.
            var configuration = JsonMapper.ToObject(PlayerPrefs.GetString("GameConfiguration"));
            configuration["leaderboard"]["startDate"] = DateTime.UtcNow.AddDays(-1).ToString(DataFramework.DateTimeFormat);
            configuration["leaderboard"]["endDate"] = DateTime.UtcNow.AddDays(1).ToString(DataFramework.DateTimeFormat);
            configuration["ui"]["leaderboards"]["minLevel"] = 0;
            PlayerPrefs.SetString("GameConfiguration", configuration.ToJson());
            // The server's functions, which the game reads from its hidden resource, handed in; none answers.
            var framework = DataFramework.Instance;
            DataFrameworkSetup.HandIn(framework.AwsLambda, "lambdas", Lambdas.CreateFromJson(JsonMapper.ToObject(DataFrameworkSetup.LambdasJson())));
            Engine.LoadScene(Startup.FirstScene);
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");
            Assert.Equal("LevelMap [PopupTournamentStart]", Startup.Screen());
            var manager = FTUEManager.Instance;
            Assert.False(manager.IsRunningFTUE<TournamentFTUE>(), "TournamentFTUE before the popup closed");
            PopupManager.Instance.ClosePU(false);
            Startup.Run(1f);
            Assert.True(manager.IsRunningFTUE<TournamentFTUE>(), "TournamentFTUE running");

            Assert.True(Startup.TapWhenThere("pageLeaderBoardButton/FTUEClickArea"), "tournament button's click area");
            Assert.True(PageLeaderBoard.IsActive, "PageLeaderBoard.IsActive");
            Assert.False(manager.HasPlayedFTUE<TournamentFTUE>(), "TournamentFTUE played");

            Assert.True(Startup.TapWhenThere("helpButton/FTUEClickArea"), "info button's click area");
            Assert.True(manager.HasPlayedFTUE<TournamentFTUE>(), "TournamentFTUE played");
            Assert.False(manager.IsRunningFTUE<TournamentFTUE>(), "TournamentFTUE running");
        }
    }
}
