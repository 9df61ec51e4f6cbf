/*
 * Runs the real player on the shipped data folder with a fresh save, and drives it by tapping
 * objects by name. Before the first scene loads, a test can seed the saved progress as JSON in the
 * UserProgress pref. Results are checked through the screen and popup stack string from
 * Startup.Screen, through FTUEManager's running and played state, and through the user data. A
 * restart is done by saving PlayerPrefs and calling StartOnTheCityMap again on the same save
 * folder, so the second start reads what the first one wrote. Dispose clears the static current
 * language and deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Belrino.Mahjong;
using Belrino.Tests.Data;
using I2.Loc;
using LitJson;
using Player;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Start
{
    /// <summary>
    /// The jobs that read the shipped data (004_Belrino/Data), from the player's start on a fresh save; server
    /// calls on the way run from behind, with the function names from the test's own JSON.
    /// </summary>
    [Collection("Engine")]
    public class ShippedDataTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test has its own folder name.
        /// </summary>
        private readonly string save = Path.Combine(Path.GetTempPath(), "belrino-shipped-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            // The current language is static, so it is reset here so that one test's language
            // choice does not carry over into the next test.
            LocalizationManager.CurrentLanguage = null;
            if (Directory.Exists(save))
            {
                Directory.Delete(save, true);
            }
        }

        /// <summary>
        /// The player's start on the shipped data (with the progress saved earlier, if given), on the city map, with the
        /// server's function names handed in.
        /// </summary>
        private void StartOnTheCityMap(string progress = null)
        {
            // The seeded progress is written after Setup and before LoadScene, so it is in place
            // when the first scene starts.
            Startup.Setup(DataFrameworkSetup.RepoFile("004_Belrino/Data"), save);
            if (progress != null)
            {
                UnityEngine.PlayerPrefs.SetString("UserProgress", progress);
            }
            Engine.LoadScene(Startup.FirstScene);
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");
            // Once the map is up, the AwsLambda instance's lambdas field is replaced with one
            // built from the test's JSON, so that later server calls use those function names.
            DataFrameworkSetup.HandIn(DataFramework.Instance.AwsLambda, "lambdas", Lambdas.CreateFromJson(JsonMapper.ToObject(DataFrameworkSetup.LambdasJson())));
        }

        [Fact]
        public void LevelOnesPlayPopupStartsTheFirstLevelTutorialWhichLeadsToTheWinAndIsNotShownAgain()
        {
            StartOnTheCityMap();
            Assert.True(Startup.TapWhenThere("Level1/button"), "Level1/button");
            var manager = FTUEManager.Instance;
            Assert.True(manager.IsRunningFTUE<FirstLvlFTUE>(), "FirstLvlFTUE running");

            // While the tutorial leads, the tap goes to its click area over the play button, and
            // that tap enters the board.
            Assert.True(Startup.TapWhenThere("FTUEClickArea"), "the play button's click area");
            Assert.Equal("GameBoard []", Startup.Screen());
            // These six taps, in this order, clear level 1 and end in the win ceremony.
            foreach (var tile in new[] { "Tile_4_1_0", "Tile_12_1_0", "Tile_6_1_0", "Tile_10_1_0", "Tile_8_1_0", "Tile_8_5_0" })
            {
                Assert.True(Startup.TapWhenThere(tile), tile);
            }
            Assert.Equal("GameBoard [PopupWinCeremony]", Startup.Screen());
            Assert.True(manager.HasPlayedFTUE<FirstLvlFTUE>(), "FirstLvlFTUE played");
            // The app closes with its saves written, and starts again.
            UnityEngine.PlayerPrefs.Save();

            // The second start reads the prefs saved above; level 1 now opens the plain play popup
            // and the tutorial does not run.
            StartOnTheCityMap();
            Assert.True(Startup.TapWhenThere("Level1/button"), "Level1/button");
            Assert.EndsWith("PopupPlay]", Startup.Screen());
            Assert.False(FTUEManager.Instance.IsRunningFTUE<FirstLvlFTUE>(), "FirstLvlFTUE after the restart");
        }

        [Fact]
        public void TheLanguagesPopupListsTheShippedLanguagesAndTheChoiceIsKeptAfterARestart()
        {
            StartOnTheCityMap();
            // The settings' first row (Android shows eight) opens the languages.
            Assert.True(Startup.TapWhenThere("settingsButton"), "settingsButton");
            Assert.True(Startup.TapWhenThere("Info"), "Info");
            // The settings popup holds eight rows after Info is tapped.
            Assert.Equal(8, UnityEngine.Object.FindObjectOfType<PopupSettings>().GetComponentsInChildren<InterfaceSettingsItem>().Length);
            Assert.True(Startup.TapWhenThere("setting(Clone)#1"), "the languages row");
            // Only buttons with a text child count as language entries; they are compared in the
            // order they appear.
            var buttons = UnityEngine.Object.FindObjectOfType<PopupLanguages>().GetComponentsInChildren<UnityEngine.UI.Button>()
                .Where(b => b.GetComponentInChildren<TMPro.TMP_Text>() != null).ToArray();
            Assert.Equal(new[] { "English", "German" }, buttons.Select(b => b.GetComponentInChildren<TMPro.TMP_Text>().text));

            // The second language entry is German, as listed above; choosing it opens a message
            // popup over the settings.
            Assert.True(Startup.TapWhenThere("language(Clone)#2"), "German");
            Assert.EndsWith("[PopupSettings,PopupMessage]", Startup.Screen());
            // Half a second of frames lets the language switch apply before the localized text is
            // read.
            Startup.Run(0.5f);
            Assert.Equal("Spielen", ScriptLocalization.Get("button_play"));
            UnityEngine.PlayerPrefs.Save();
            // Clearing the language here, as a fresh process would, means the next check can only
            // pass if German was loaded back from the save.
            LocalizationManager.CurrentLanguage = null;

            StartOnTheCityMap();
            Assert.Equal("German", LocalizationManager.CurrentLanguage);
            Assert.Equal("Spielen", ScriptLocalization.Get("button_play"));
        }

        [Fact]
        public void TheAvatarAndFramePopupsOfferTheShippedArtAndAFreeOneIsWornOnceTapped()
        {
            StartOnTheCityMap();
            var settings = DataFramework.Instance.UserData.Settings;
            Assert.True(Startup.TapWhenThere("PageSocialButton"), "PageSocialButton");
            // The entries each popup made, of the shipped art; the free ones (picture 2, frame 1) tapped.
            foreach (var choice in new[] { "avatar=3=Avatar", "frameButton=2=Frames" })
            {
                // Each choice string splits into the button that opens the popup, the number of
                // entries expected, and the popup's name. For example, "avatar=3=Avatar" taps
                // avatar, expects 3 entries, taps selectionPrefab(Clone)/button#3 and closes
                // Avatar/CloseButton.
                string[] parts = choice.Split('=');
                Assert.True(Startup.TapWhenThere(parts[0]), parts[0]);
                Assert.Equal(int.Parse(parts[1]), PopupManager.Instance.GetComponentsInChildren<ProfileSelectionObject>().Length);
                // The entry count is also used as the index of the entry that gets tapped, so it
                // is the last entry that is worn.
                Assert.True(Startup.TapWhenThere("selectionPrefab(Clone)/button#" + parts[1]), parts[0] + "'s free entry");
                Assert.True(Startup.TapWhenThere(parts[2] + "/CloseButton"), parts[2] + "/CloseButton");
            }
            // The tapped entries become picture id 2 and frame id 1.
            Assert.Equal(2, settings.ProfilePictureSpriteId);
            Assert.Equal(1, settings.ProfileBorderSpriteId);
        }

        [Fact]
        public void WinningParisLastLevelUnlocksRomeAndItsTutorialLeadsThere()
        {
            // Level 3 reached and the ticket to the next city claimed; the level's tutorials played.
            StartOnTheCityMap("{\"maxLevel\":\"2\",\"world.0.level.0.maxscore\":\"300\",\"world.0.level.1.maxscore\":\"300\"," +
                "\"world.0.collection.gateClaimed\":\"True\",\"world.0.collection.nextWorldClaimed\":\"True\"," +
                "\"playedFTUEs\":\"[\\\"FirstLvlFTUE\\\",\\\"TeddyFTUE\\\",\\\"GoldFTUE\\\",\\\"TimeFTUE\\\",\\\"StoneFTUE\\\",\\\"SpecialTilesFTUE\\\"]\"}");
            // Past level 1, the rate popup opens by itself at the start.
            Assert.Equal("LevelMap [PopupRateMe]", Startup.Screen());
            // This closes the rate popup so that the level button can be tapped.
            PopupManager.Instance.ClosePU(false);
            Assert.True(Startup.TapWhenThere("Level3/button"), "Level3/button");
            Assert.True(Startup.TapWhenThere("Play/playButton"), "Play/playButton");
            Assert.Equal("GameBoard []", Startup.Screen());

            // The tiles tapped are those a player would take: the sampler's choice.
            var model = MahjongSceneManager.Instance.GameController.Model;
            // Each move comes from the sampler logic for the live model, not from a fixed tap
            // list.
            var logic = new Belrino.Mahjong.Sampling.NotSoDumpSamplerLogic();
            // A tile's object name is built from its bounds position, in the form Tile_X_Y_Z.
            Func<TileModel, string> name = tile =>
            {
                var position = tile.GetTileData().Bounds.Position;
                return "Tile_" + position.X + "_" + position.Y + "_" + position.Z;
            };
            // The loop runs at most 20 moves and stops as soon as the game is no longer ongoing.
            for (int move = 0; move < 20 && model.State == GameState.Ongoing; move++)
            {
                var select = logic.Select(model);
                // The sampler picks either a special tile, which is tapped alone, or a pair, whose
                // two tiles are tapped one after the other.
                var taps = select.specialToTake != null ? new TileModel[] { select.specialToTake } : new TileModel[] { select.pairToTake.Item1, select.pairToTake.Item2 };
                foreach (var tile in taps)
                {
                    Assert.True(Startup.TapWhenThere(name(tile)), name(tile));
                }
            }
            Assert.Equal(GameState.Won, model.State);
            Assert.True(Startup.TapWhenThere("giftsAnchor/giftPrefab(Clone)"), "giftsAnchor/giftPrefab(Clone)");
            Assert.True(Startup.TapWhenThere("giftSection/contButton"), "giftSection/contButton");
            // Six seconds of frames cover the return to the map and the unlock that follows the
            // gift.
            Startup.Run(6f);

            // MaxWorld is an index, so 1 means the second city is open.
            Assert.Equal(1, DataFramework.Instance.UserData.Progress.MaxWorld);
            Assert.True(FTUEManager.Instance.IsRunningFTUE<WorldUnlockedFTUE>(), "WorldUnlockedFTUE running");
            Assert.True(Startup.TapWhenThere("FTUEClickArea"), "FTUEClickArea");
            // The running tournament's start popup may open over the city.
            Assert.StartsWith("LevelMap [", Startup.Screen());
            Assert.Equal("Rome", DataFramework.Instance.AssetBundleManager.CurrentWorldName);
        }

        [Fact]
        public void TheTileSetEventsLevelStartsFromTheShippedButterflyDataAndItsWinCountsTheButterflies()
        {
            // Level 2 reached: the tile sets page is open (the rate popup opens by itself at the start: no, not later).
            StartOnTheCityMap("{\"maxLevel\":\"1\",\"world.0.level.0.maxscore\":\"300\"}");
            // The rate popup's decline button is tapped twice before the tile sets page is opened
            // and its butterfly level is started.
            foreach (var tap in new[] { "RateMe/NayButton", "RateMe/NayButton", "tilesetsButton", "ButterflyLevelStarter/playButton" })
            {
                Assert.True(Startup.TapWhenThere(tap), tap);
            }
            Assert.Equal("LevelMap [PopupPlay]", Startup.Screen());
            Assert.True(Startup.TapWhenThere("Play/playButton"), "Play/playButton");
            // The started level must be one of the two absolute level numbers that the butterfly
            // data uses.
            Assert.True(DataFramework.Instance.ScreenObserver.CurrentPlayedAbsoluteLevelNumber == 1
                || DataFramework.Instance.ScreenObserver.CurrentPlayedAbsoluteLevelNumber == 4, "a level of the butterfly data");

            // The same six taps that clear Paris level 1 also clear this level.
            foreach (var tile in new[] { "Tile_4_1_0", "Tile_12_1_0", "Tile_6_1_0", "Tile_10_1_0", "Tile_8_1_0", "Tile_8_5_0" })
            {
                Assert.True(Startup.TapWhenThere(tile), tile);
            }
            Assert.Equal("GameBoard [PopupWinCeremony]", Startup.Screen());
            // Three seconds of frames let the win be counted before the butterfly count is read.
            Startup.Run(3f);
            Assert.NotEqual(0, DataFramework.Instance.UserData.Progress.TileSetEvent.ButterflyCount);
        }

        [Fact]
        public void LevelThreesTimeTutorialEndsPlayedOnPlay()
        {
            // Level 3 reached, its gold tutorial played: the time tutorial is the next.
            StartOnTheCityMap("{\"maxLevel\":\"2\",\"world.0.level.0.maxscore\":\"300\",\"world.0.level.1.maxscore\":\"300\",\"world.0.collection.gateClaimed\":\"True\"," +
                "\"playedFTUEs\":\"[\\\"FirstLvlFTUE\\\",\\\"TeddyFTUE\\\",\\\"GoldFTUE\\\"]\"}");
            // This closes the popup that is open at the start.
            PopupManager.Instance.ClosePU(false);
            Assert.True(Startup.TapWhenThere("Level3/button"), "Level3/button");
            var manager = FTUEManager.Instance;
            Assert.True(manager.IsRunningFTUE<TimeFTUE>(), "TimeFTUE running");

            Assert.True(Startup.TapWhenThere("Play/playButton"), "Play/playButton");
            Assert.Equal("GameBoard []", Startup.Screen());
            // Tapping play marks the time tutorial as played and ends it, in the same step.
            Assert.True(manager.HasPlayedFTUE<TimeFTUE>(), "TimeFTUE played");
            Assert.False(manager.IsRunningFTUE<TimeFTUE>(), "TimeFTUE running");
        }

        [Fact]
        public void LevelThreeReachedLeadsToTheTileSetsPageWhichFillsTheEventsItemAndEndsTheEventAtItsGoal()
        {
            // Level 2 won, the gate's souvenir collected; the event's 10 butterflies passed (12) in levels won before.
            StartOnTheCityMap("{\"maxLevel\":\"1\",\"world.0.level.0.maxscore\":\"300\",\"world.0.level.1.maxscore\":\"300\"," +
                "\"world.0.collection.collectables.0.amount\":\"1\",\"world.0.collection.collectables.0.claimed\":\"True\"}");
            PopupManager.Instance.ClosePU(false);
            var userData = DataFramework.Instance.UserData;
            // Setting 12 butterflies, above the event's goal of 10, makes the event end as soon as
            // the tile sets page is filled.
            userData.Progress.TileSetEvent.ButterflyCount = 12;
            // The gate's ticket claimed opens level 3, whose tutorial leads to the tile sets page.
            foreach (var tap in new[] { "Gate1/button", "CloseBG", "tilesetsButton/FTUEClickArea" })
            {
                Assert.True(Startup.TapWhenThere(tap), tap);
            }
            // The page is filled with tile set 1; the event reaching its goal opens a message
            // popup and resets the count to 0.
            Assert.Equal(1, UnityEngine.Object.FindObjectOfType<TileSetItem>().TileSetId);
            Assert.Equal("LevelMap [PopupMessage]", Startup.Screen());
            Assert.Equal(0, userData.Progress.TileSetEvent.ButterflyCount);

            // The message is closed, the item's button is tapped, and the tutorial's click area on
            // the butterfly play button is tapped.
            foreach (var tap in new[] { "Message/CloseButton", "puPrefab(Clone)/button", "ButterflyLevelStarter/playButton/FTUEClickArea" })
            {
                Assert.True(Startup.TapWhenThere(tap), tap);
            }
            Assert.True(FTUEManager.Instance.HasPlayedFTUE<TilesetsFTUE>(), "TilesetsFTUE played");
            Assert.True(userData.Progress.TileSetsLevelReached, "TileSetsLevelReached");
        }

        [Fact]
        public void WinningLevelOneOpensTheChallengesTheTournamentTheTileSetsTheDailySpinAndThePushRequest()
        {
            StartOnTheCityMap("{\"playedFTUEs\":\"[\\\"FirstLvlFTUE\\\"]\"}");
            var framework = DataFramework.Instance;
            // The leaderboard page is blocked while the private blockObject field on UIPageBase is
            // active; reflection reads that field.
            var tournament = (UnityEngine.GameObject)typeof(UIPageBase).GetField("blockObject", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(UnityEngine.Object.FindObjectOfType<PageLeaderBoard>());
            Assert.True(tournament.activeSelf, "the tournament page blocked");
            // Before any win, the daily spin is still below its minimum level.
            Assert.Equal(Challenges.SpinState.UnderMinLevel, framework.Challenges.SpinAvailableState);

            // This plays and wins level 1 with its six tile taps, then collects the gift and goes
            // back to the map.
            foreach (var tap in new[] { "Level1/button", "Play/playButton", "Tile_4_1_0", "Tile_12_1_0", "Tile_6_1_0", "Tile_10_1_0", "Tile_8_1_0", "Tile_8_5_0", "giftsAnchor/giftPrefab(Clone)", "giftSection/contButton" })
            {
                Assert.True(Startup.TapWhenThere(tap), tap);
            }

            Assert.True(framework.Challenges.MinDailyChallengesLevelReached(), "challenges");
            Assert.False(tournament.activeSelf, "the tournament page blocked");
            Assert.False(framework.Leaderboard.ShowLock, "the tournament's lock");
            // A PageTilesets root is built fresh so its block state reflects the progress after
            // the win.
            var tileSets = Engine.BuildRoot(typeof(PageTilesets));
            Assert.False(((UnityEngine.GameObject)typeof(UIPageBase).GetField("blockObject", BindingFlags.NonPublic | BindingFlags.Instance)
                .GetValue(tileSets.GetComponent<PageTilesets>())).activeSelf, "the tile sets page blocked");
            Assert.Equal(Challenges.SpinState.Claimable, framework.Challenges.SpinAvailableState);
            Assert.True(framework.UserData.Settings.PushPermissionLevelReached, "push permission level");
        }
    }
}
