/*
 * Drives the player's scenes by taps from a fresh start and checks which screen each tap sequence
 * leads to. Each test calls Start over a data folder and a new save folder, sometimes after
 * DataWith has changed one JSON file in a copy of the shipped data. It then loads the first scene
 * and taps named objects in order. Startup.Screen reports the scene name followed by its open
 * popups in brackets. Every temporary folder is recorded in a shared list, and Dispose deletes
 * those folders after stopping the data framework and clearing the registered Lambda handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Belrino.Mahjong;
using Belrino.Tests.Data;
using LitJson;
using Player;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Screens
{
    /// <summary>
    /// The menu and game scenes as the player's set-up holds them, reached by taps from the start: the HUD's
    /// buttons, the city map's gate, landmark and world-map buttons, the settings, the back key, the update check
    /// and the level's power-ups.
    /// </summary>
    [Collection("Engine")]
    public class SceneTests : IDisposable
    {
        /// <summary>
        /// Every folder path handed out by TempFolder during one test; Dispose deletes the ones
        /// that exist on disk.
        /// </summary>
        private readonly List<string> folders = new List<string>();

        public void Dispose()
        {
            DataFrameworkSetup.Stop();
            // Handlers are static to the Lambda client, so they are cleared here; otherwise a
            // configuration answer registered by one test would still answer the next test's call.
            AmazonLambdaClient.ClearHandlers();
            // The Directory.Exists filter skips paths that were named but never created. Passing
            // true to Delete removes everything inside the folder as well.
            foreach (var folder in folders.Where(Directory.Exists))
            {
                Directory.Delete(folder, true);
            }
        }

        private string TempFolder(string name)
        {
            // The format "N" gives the GUID as 32 hex digits with no dashes, so each call gets a
            // distinct folder such as belrino-scenes-save-<32 hex digits>.
            string folder = Path.Combine(Path.GetTempPath(), "belrino-scenes-" + name + "-" + Guid.NewGuid().ToString("N"));
            folders.Add(folder);
            return folder;
        }

        /// <summary>The player's start over the data folder (the shipped one when null) on a fresh save.</summary>
        private void Start(string data = null)
        {
            // A null data argument falls back to the shipped folder. The save always goes to a new
            // temporary folder, so every test starts without progress.
            Startup.Setup(data ?? PopupManagerTests.DataFolder(), TempFolder("save"));
        }

        /// <summary>A copy of the shipped data with one JSON file changed.</summary>
        private string DataWith(string file, Action<JsonData> change)
        {
            // Copies the whole shipped data tree with its relative paths, then rewrites only the
            // named file, so the shipped data itself stays unchanged.
            string source = PopupManagerTests.DataFolder();
            string data = TempFolder("data");
            foreach (var path in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string copy = Path.Combine(data, Path.GetRelativePath(source, path));
                // Creating the directory for each file reproduces the subfolders of the source
                // tree; the call does nothing when the folder already exists.
                Directory.CreateDirectory(Path.GetDirectoryName(copy));
                File.Copy(path, copy);
            }
            // The copied file is parsed with LitJson, changed in memory by the callback and
            // written back over the copy. For example, ChallengeGoals.json gets
            // minLevel.levelIndex set to 0.
            var json = JsonMapper.ToObject(File.ReadAllText(Path.Combine(data, file)));
            change(json);
            File.WriteAllText(Path.Combine(data, file), json.ToJson());
            return data;
        }

        private static void Tap(params string[] names)
        {
            foreach (var name in names)
            {
                // The name doubles as the assertion message, so a failure says which tap in the
                // sequence was missing. Because Assert.True throws, the remaining taps are not
                // attempted.
                Assert.True(Startup.TapWhenThere(name), name);
            }
        }

        /// <summary>The first level played and won by taps, back on the city map.</summary>
        private static void WinTheFirstLevel()
        {
            // Goes from the title to level 1's play popup, taps six board tiles in an order the
            // test relies on to clear the level, then takes the gift and continues past the win
            // screen.
            Tap("playButtonObject", "Level1/button", "Play/playButton", "Tile_4_1_0", "Tile_12_1_0", "Tile_6_1_0", "Tile_10_1_0",
                "Tile_8_1_0", "Tile_8_5_0", "giftsAnchor/giftPrefab(Clone)", "giftSection/contButton");
            // Empty brackets mean the city map has no popup left open.
            Assert.Equal("LevelMap []", Startup.Screen());
        }

        [Fact]
        public void TheHudsChallengesAndInboxButtonsOpenTheirPopups()
        {
            // Lowering the challenges' minimum level index to 0 lets the challenges button open
            // its popup on a save that has no progress.
            Start(DataWith("Resources/ChallengeGoals.json", json => json["minLevel"]["levelIndex"] = 0));
            Engine.LoadScene(Startup.FirstScene);

            Tap("playButtonObject", "challengesButton");
            Assert.Equal("LevelMap [PopupChallenge]", Startup.Screen());
            // The challenge popup is closed, and one second of run time passes before the inbox
            // button is tapped.
            PopupManager.Instance.ClosePU(false);
            Startup.Run(1f);

            Tap("InterfaceMessageButton");
            Assert.Equal("LevelMap [FacebookGiftingBehaviour]", Startup.Screen());
        }

        [Fact]
        public void TheBackKeyOnTheTitleAsksToQuit()
        {
            Start();
            Engine.LoadScene(Startup.FirstScene);
            // Ten seconds of run time pass on the title scene before the back key is sent.
            Startup.Run(10f);

            Tap(Startup.BackKey);

            // The title scene is named Loading, and the back key there opens a yes/no popup.
            Assert.Equal("Loading [PopupYesNo]", Startup.Screen());
        }

        [Fact]
        public void TheSettingsOpenAndTurnTheMusicOffWithoutAnException()
        {
            Start();
            Engine.LoadScene(Startup.FirstScene);
            Tap("playButtonObject");
            var errors = new List<string>();
            // Only exception and assert log entries are collected, so an error that is only
            // reported through the log still fails the test.
            Application.LogCallback record = (message, stack, type) =>
            {
                if (type == LogType.Exception || type == LogType.Assert)
                {
                    errors.Add(message);
                }
            };
            Application.logMessageReceived += record;
            // The handler is removed in finally, so a failing tap does not leave it subscribed
            // while later tests run.
            try
            {
                Tap("settingsButton", "Music");
            }
            finally
            {
                Application.logMessageReceived -= record;
            }

            Assert.Empty(errors);
            // A single tap on Music must leave music disabled in the saved user settings.
            Assert.False(DataFramework.Instance.UserData.Settings.MusicEnabled, "MusicEnabled");
        }

        [Fact]
        public void AnOutdatedClientSeesTheUpdatePopup()
        {
            Start();
            // The configuration call answers with an error object of type "update Version Error",
            // marked Handled as its function error. The game has to turn this answer into the
            // update popup.
            ConfigurationAnswer("{\"errorType\":\"update Version Error\",\"errorMessage\":\"https://store.example/update\"}", "Handled");
            Engine.LoadScene(Startup.FirstScene);

            Tap("playButtonObject");

            Assert.Contains("PopupUpdate", Startup.Screen());
        }

        [Fact]
        public void TheServersTimedOfferGetsItsButtonOnTheMapWhichOpensTheOfferUntilItIsBought()
        {
            Start();
            var answer = new JsonData();
            // The answer reuses the game configuration that Setup cached in PlayerPrefs, so only
            // the offers part is new.
            answer["gameConfiguration"] = JsonMapper.ToObject(PlayerPrefs.GetString("GameConfiguration"));
            // The timed offer is for the product gold_small, and its button is built from the
            // TimedOfferButton prefab.
            answer["offersConfiguration"] = JsonMapper.ToObject("{\"timedOffer\":{\"productID\":\"gold_small\",\"timedButtonPrefabName\":\"TimedOfferButton\"}}");
            // A null function error makes the answer a normal result rather than an error.
            ConfigurationAnswer(answer.ToJson(), null);
            Engine.LoadScene(Startup.FirstScene);

            Tap("playButtonObject", "TimedOfferButton(Clone)");
            Assert.Equal("LevelMap [PopupTimedOffers]", Startup.Screen());
            // Purchases complete while UnityPurchasing.StandInPaid is set. The server's
            // StoreBuyGoods function is then given an empty JSON object as its answer before the
            // buy tap.
            UnityPurchasing.StandInPaid = true;
            PlayerStart.Server("StoreBuyGoods", "{}");
            Tap("SpecialOffer/BuyButton");

            // After the purchase, the map's offer button is gone, so TapWhenThere returns false;
            // the test checks this directly instead of going through Tap, which would assert.
            Assert.False(Startup.TapWhenThere("TimedOfferButton(Clone)"));
        }

        /// <summary>
        /// The server's functions, which the game reads from its hidden resources, handed in; the configuration call
        /// answers the JSON.
        /// </summary>
        private static void ConfigurationAnswer(string json, string functionError)
        {
            // Registers a handler for the configuration function's ARN that answers every
            // invocation with the JSON as a UTF-8 payload plus the given function error.
            DataFrameworkSetup.HandInServer();
            AmazonLambdaClient.RegisterHandler(DataFrameworkSetup.GetConfigurationArn, request => new InvokeResponse
            {
                Payload = new MemoryStream(Encoding.UTF8.GetBytes(json)),
                FunctionError = functionError
            });
        }

        [Fact]
        public void TheTicketOpensTheCitysGateAndTheLandmarkIsClaimed()
        {
            // The landmark needs a single star here.
            Start(DataWith("StreamingAssets/paris_0001.worlddata/worlddata.json", json => json["landmarks"][0]["starsNeeded"] = 1));
            Engine.LoadScene(Startup.FirstScene);
            WinTheFirstLevel();
            // Worlds[0] is the first city. Its progress is read after the win, so it includes the
            // star that level earned.
            var world = DataFramework.Instance.UserData.Progress.Worlds[0];

            // The ticket button claims the first gate and opens the TicketEffect popup.
            Tap("ticketUi/buttonScaler");
            Assert.Equal("LevelMap [TicketEffect]", Startup.Screen());
            Assert.True(world.Collection.GateIndexClaimed(0), "first gate claimed");

            // With starsNeeded lowered to 1, the star from the single won level is enough to claim
            // the first landmark.
            Tap("landmarksButton");
            Assert.True(world.Landmarks[0].Claimed, "landmark claimed");
        }

        [Fact]
        public void TheWorldMapOpensFromItsButtonAndTheCitysSignReopensTheCity()
        {
            Start();
            Engine.LoadScene(Startup.FirstScene);

            // The world map opens as a scene of its own, with no popup.
            Tap("playButtonObject", "worldMapButton");
            Assert.Equal("WorldMap []", Startup.Screen());

            // The Paris sign is a spawned clone, and its city button loads LevelMap again.
            Tap("CitySign_Paris(Clone)/cityButton");
            Assert.Equal("LevelMap []", Startup.Screen());
        }

        [Fact]
        public void TheTournamentPagesRulesButtonOpensItsHelp()
        {
            Start();
            Engine.LoadScene(Startup.FirstScene);

            // Opens the leaderboard page, then its rules popup.
            Tap("playButtonObject", "pageLeaderBoardButton", "rulesButton");

            Assert.Equal("LevelMap [PopupLeaderboardHelp]", Startup.Screen());
        }

        [Fact]
        public void TheStoresFreeGoldItemPlaysAVideoAndOffersTheNext()
        {
            Start();
            // The rewarded ad unit the server delivered earlier; an ad request reads the hidden credentials: handed in.
            PlayerPrefs.SetString("AdsConfiguration", "{\"admob\":{\"rewardedVideo\":\"rewarded\"},\"freeGoldAllowed\":true}");
            // The ads configuration set just above, with freeGoldAllowed true, is what makes the
            // store's free gold item available.
            DataFrameworkSetup.HandInServer();
            Engine.LoadScene(Startup.FirstScene);

            Tap("playButtonObject", "pageStoreButton", "FreeGoldAdManager");
            // Three seconds of run time let the rewarded video play and pay out before the popup
            // offering the next video is checked.
            Startup.Run(3f);

            Assert.Equal("LevelMap [PopupMoreAds]", Startup.Screen());
        }

        [Fact]
        public void APowerUpAndTheHighlightBoostAreUsedByTapsInALevel()
        {
            Start();
            var consumables = DataFramework.Instance.UserData.Consumables;
            // One bomb and one highlight boost are granted before the scene loads.
            consumables.AddPowerUpAmount(SpecialType.Bomb, 1, true);
            consumables.AddBoostAmount(BoostTypes.HighlightPlayableTiles, 1, true);
            Engine.LoadScene(Startup.FirstScene);
            Tap("playButtonObject", "Level1/button", "Play/playButton");
            var controller = UnityEngine.Object.FindObjectOfType<GameController>();
            // The tile count is taken from the model before the bomb, so any tiles the bomb
            // removes show up as a lower count afterwards.
            int tiles = controller.Model.Tiles.Count();

            Tap("PowerUpBomb");
            // The single bomb is spent, which leaves 0.
            Assert.Equal(0, consumables.GetPowerUpAmount(SpecialType.Bomb));
            Assert.True(controller.Model.Tiles.Count() < tiles, "the bomb cleared tiles");

            Tap("GameUIHighlightBoost");
            // Using the highlight boost spends the only one, which leaves 0.
            Assert.Equal(0, consumables.GetBoostAmount(BoostTypes.HighlightPlayableTiles));
        }

        [Fact]
        public void TheHighlightBoostsBuyDialogsGiveItForAVideoInThePlayPopupAndForGoldOnTheBoard()
        {
            Start();
            // The rewarded ad unit the server delivered earlier; an ad request reads the hidden credentials: handed in.
            PlayerPrefs.SetString("AdsConfiguration", "{\"admob\":{\"rewardedVideo\":\"rewarded\"}}");
            var framework = DataFrameworkSetup.HandInServer();
            Engine.LoadScene(Startup.FirstScene);
            Tap("playButtonObject");
            var consumables = framework.UserData.Consumables;
            // The test starts with 500 gold. The asserted 440 afterwards means the board's buy
            // dialog charges 60 gold for the highlight boost.
            consumables.Gold = 500;
            // The first level's FTUE is marked as already played, so that tutorial does not start
            // when level 1 opens.
            framework.UserData.Progress.PlayedFTUEs = new List<string> { typeof(FirstLvlFTUE).Name };

            // In level 1's play popup, the highlight buy dialog's video button gives one boost.
            Tap("Level1/button", "highlightBoost/selection/button", "highlightBuyDialog/adButton");
            Assert.Equal(1, consumables.GetBoostAmount(BoostTypes.HighlightPlayableTiles));

            // The boost from the video is taken into the level by Play. On the board, the boost
            // button then opens the buy dialog, and paying there takes gold (500 − 60 = 440) while
            // the boost count ends at 0.
            Tap("Play/playButton", "GameUIHighlightBoost", "buyDialog/payButton");
            Assert.Equal(440, consumables.Gold);
            Assert.Equal(0, consumables.GetBoostAmount(BoostTypes.HighlightPlayableTiles));
        }

        [Fact]
        public void ASecondWonLevelInOneRunEndsItsWinCeremonyByContinue()
        {
            Start();
            Engine.LoadScene(Startup.FirstScene);
            WinTheFirstLevel();

            // The second level is started from the butterfly starter behind the tilesets button.
            // It is won by the same tile taps, and the win screen is left through its continue
            // button.
            Tap("tilesetsButton", "ButterflyLevelStarter/playButton", "Play/playButton", "Tile_4_1_0", "Tile_12_1_0", "Tile_6_1_0", "Tile_10_1_0",
                "Tile_8_1_0", "Tile_8_5_0", "giftsAnchor/giftPrefab(Clone)", "giftSection/contButton");
            Assert.Equal("LevelMap []", Startup.Screen());
        }
    }
}
