/*
 * Runs tutorials that their own screens start and step, with each test starting the player itself
 * on a new save folder. Dispose calls DataFrameworkSetup.Stop so the next test starts from a
 * stopped framework. The world unlock test fakes a won level that unlocked a world. The tournament
 * test answers the leaderboard ranking call with fixed JSON and follows the tutorials in the order
 * they appear.
 */
using System;
using System.IO;
using Belrino.Mahjong;
using Belrino.Tests.Data;
using Belrino.Tests.Screens;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Tutorials
{
    /// <summary>
    /// Tutorials that their screens start and step: the world unlock on the world map, the
    /// tournament on the bottom bar and the leaderboard page, the profile tutorial after it.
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
            // The data folder comes from PopupManagerTests, paired with a new save folder named
            // for this test.
            Startup.Setup(PopupManagerTests.DataFolder(), DataFrameworkSetup.NewFolder("worldunlock"));
            Engine.LoadScene(Startup.FirstScene);
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");

            // Applying progress that has NewWorldUnlocked set, as after a win, starts the unlock
            // without playing a level.
            UnityEngine.Object.FindObjectOfType<LevelMapBehaviour>().ApplyProgress(new UserProgress.ProgressStruct { NewWorldUnlocked = true }, LeaveLevelType.Win);
            // Six seconds of frames take the player from the level map to the world map, where the
            // unlock tutorial runs.
            Startup.Run(6f);
            var manager = FTUEManager.Instance;
            Assert.Equal("WorldMap []", Startup.Screen());
            Assert.True(manager.IsRunningFTUE<WorldUnlockedFTUE>(), "WorldUnlockedFTUE running");
            // BlockEverything must be off, or the tap on the click area would not get through.
            Assert.False(manager.BlockEverything, "manager.BlockEverything");

            Assert.True(Startup.TapWhenThere("FTUEClickArea"), "FTUEClickArea");
            Startup.Run(2f);
            Assert.True(manager.HasPlayedFTUE<WorldUnlockedFTUE>(), "WorldUnlockedFTUE played");
            Assert.False(manager.IsRunningFTUE<WorldUnlockedFTUE>(), "WorldUnlockedFTUE running");
            Assert.Equal("LevelMap []", Startup.Screen());
            Assert.Equal("Rome", DataFramework.Instance.AssetBundleManager.CurrentWorldName);
        }

        [Fact]
        public void LevelTwoReachedInARunningTournamentPlaysItsPopupAndTutorialBeforeTheProfileTutorial()
        {
            // The shipped tournament runs and opens on level 2; the server ranks the player.
            PlayerStart.Start(DataFrameworkSetup.NewFolder("tournament"));
            // The ranking reply puts the player first and gives product "a" as the reward for
            // ranks 0 to 50.
            PlayerStart.Server("GetLeaderboardRanking", "{\"rewards\":[{\"minRank\":0,\"maxRank\":50,\"productId\":\"a\"}],\"ownRank\":1,\"targetSize\":50," +
                "\"topRanks\":[{\"score\":300,\"profileName\":\"Me\",\"isOwn\":true}]}");
            // This wins level 1 through its tutorial's click area and collects the gift; reaching
            // level 2 starts the running tournament.
            foreach (var tap in new[] { "playButtonObject", "Level1/button", "FTUEClickArea", "Tile_4_1_0", "Tile_12_1_0", "Tile_6_1_0", "Tile_10_1_0", "Tile_8_1_0", "Tile_8_5_0", "giftsAnchor/giftPrefab(Clone)", "giftSection/contButton" })
            {
                Assert.True(Startup.TapWhenThere(tap), tap);
            }
            Startup.Run(3f);
            var manager = FTUEManager.Instance;
            Assert.Equal("LevelMap [PopupTournamentStart]", Startup.Screen());
            // The profile tutorial waits while the tournament start popup is open.
            Assert.False(manager.IsRunningFTUE<ProfileFTUE>(), "ProfileFTUE under the popup");

            Assert.True(Startup.TapWhenThere("TournamentStart/CloseButton"), "TournamentStart/CloseButton");
            Assert.True(manager.IsRunningFTUE<TournamentFTUE>(), "TournamentFTUE running");
            Assert.True(Startup.TapWhenThere("pageLeaderBoardButton/FTUEClickArea"), "tournament button's click area");
            Assert.True(PageLeaderBoard.IsActive, "PageLeaderBoard.IsActive");
            // Opening the leaderboard does not finish the tournament tutorial; only the tap on the
            // help button does.
            Assert.False(manager.HasPlayedFTUE<TournamentFTUE>(), "TournamentFTUE played");
            Assert.True(Startup.TapWhenThere("helpButton/FTUEClickArea"), "info button's click area");
            Assert.True(manager.HasPlayedFTUE<TournamentFTUE>(), "TournamentFTUE played");
            // The help popup also holds back the profile tutorial until it is closed.
            Assert.False(manager.IsRunningFTUE<ProfileFTUE>(), "ProfileFTUE under the info popup");

            // The help popup is closed, then the profile tutorial is stepped through the social
            // page button, the item's button and the user name button.
            foreach (var tap in new[] { "LeaderboardHelp/CloseButton", "PageSocialButton/FTUEClickArea", "puPrefab(Clone)/button", "userNameButton/FTUEClickArea" })
            {
                Assert.True(Startup.TapWhenThere(tap), tap);
            }
            Assert.True(manager.HasPlayedFTUE<ProfileFTUE>(), "ProfileFTUE played");
            Assert.True(DataFramework.Instance.UserData.Progress.TileSetsLevelReached, "TileSetsLevelReached");
        }
    }
}
