/*
 * Plays whole paths of the game from the title scene over a save folder, checking where features
 * meet. Start loads the save, can edit the cached GameConfiguration JSON in PlayerPrefs, can run a
 * hook, can add the server, and then loads the first scene. Server functions are answered by
 * handlers registered on AmazonLambdaClient, which also keep each request's payload in received.
 * Tests tap objects by name through Startup, read the screen as a scene name with its open popups,
 * and inspect DataFramework state. Dispose stops the framework after each test.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Belrino.Mahjong;
using Belrino.Tests.Data;
using Belrino.Tests.Screens;
using Belrino.Tests.Social;
using Facebook.Unity;
using LitJson;
using Player;
using UnityEngine;
using UnityEngine.AndroidPlugins;
using UnityEngine.Purchasing;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Game
{
    /// <summary>
    /// Jobs that ran into a gap between the game's classes, each from the player's start; the server
    /// jobs from behind (the function names handed in, the server's answers registered here).
    /// </summary>
    [Collection("Engine")]
    public class JoinsTests : IDisposable
    {
        /// <summary>
        /// A field initializer, so it runs again for every test instance xUnit creates.
        /// </summary>
        private readonly string save = DataFrameworkSetup.NewFolder("joins");
        /// <summary>
        /// Keyed by function name, so a later request to the same function replaces the earlier
        /// payload.
        /// </summary>
        private readonly Dictionary<string, JsonData> received = new Dictionary<string, JsonData>();

        public void Dispose()
        {
            DataFrameworkSetup.Stop();
        }

        /// <summary>
        /// The player's start on the save folder, the cached configuration changed as the server would
        /// have sent it; runs until the title shows.
        /// </summary>
        private void Start(Action<JsonData> configuration = null, Action beforeLoad = null, bool server = false)
        {
            // The configuration is read back after Setup and written again before the first scene
            // loads, so the scene starts with the edited values.
            Startup.Setup(PopupManagerTests.DataFolder(), save);
            if (configuration != null)
            {
                var json = JsonMapper.ToObject(PlayerPrefs.GetString("GameConfiguration"));
                configuration(json);
                PlayerPrefs.SetString("GameConfiguration", json.ToJson());
            }
            if (beforeLoad != null)
            {
                beforeLoad();
            }
            if (server)
            {
                DataFrameworkSetup.HandInServer();
            }
            Engine.LoadScene(Startup.FirstScene);
            Startup.Run(1f);
        }

        /// <summary>The server function answers the JSON and keeps what it was sent.</summary>
        private void Server(string function, string answer)
        {
            // Handlers are registered under "test:" plus the function name; each parses and stores
            // the request payload, then answers the fixed JSON as UTF-8.
            AmazonLambdaClient.RegisterHandler("test:" + function, r =>
            {
                received[function] = JsonMapper.ToObject(r.Payload);
                return new InvokeResponse { Payload = new MemoryStream(Encoding.UTF8.GetBytes(answer)) };
            });
        }

        /// <summary>An auto popup configuration: one group per popup, each shown at start.</summary>
        private static JsonData AutoPopups(params string[] names)
        {
            // Names are placed into the JSON without escaping, so they must not contain quotes.
            // Each popup gets priority 1 and minimum level 1, shows on startup, and has both
            // Facebook conditions set to Irrelevant.
            return JsonMapper.ToObject("{\"groups\":[" + string.Join(",", names.Select(name => "{\"name\":\"" + name + "\",\"popups\":[{\"name\":\"" + name +
                "\",\"priority\":1,\"minimumLevel\":1,\"showOnStartup\":true,\"fbConnectStatus\":\"Irrelevant\",\"fbFriendsRequired\":\"Irrelevant\"}]}")) + "]}");
        }

        private static string Date(double days)
        {
            // days may be negative for past dates; UtcNow is formatted with
            // DataFramework.DateTimeFormat.
            return DateTime.UtcNow.AddDays(days).ToString(DataFramework.DateTimeFormat);
        }

        /// <summary>The player's start with the server, a tournament running since yesterday and open from level 1.</summary>
        private void StartInARunningTournament()
        {
            Start(c =>
            {
                // The tournament started one day ago and ends in one day, and minLevel 0 lets a
                // fresh save take part.
                c["leaderboard"]["startDate"] = Date(-1);
                c["leaderboard"]["endDate"] = Date(1);
                c["ui"]["leaderboards"]["minLevel"] = 0;
            }, server: true);
        }

        [Fact]
        public void TheTournamentRunsWithTheServersRankingOnceTheMapIsUp()
        {
            StartInARunningTournament();
            // The ranking answer gives own rank 1 and a top entry marked isOwn with score 300,
            // which the leaderboard is expected to take as its current score.
            Server("GetLeaderboardRanking", "{\"rewards\":[{\"minRank\":0,\"maxRank\":50,\"productId\":\"a\"}],\"ownRank\":1,\"targetSize\":50," +
                "\"topRanks\":[{\"score\":300,\"profileName\":\"Me\",\"isOwn\":true}]}");

            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");

            Assert.Equal(LeaderboardState.RunningWithScore, DataFramework.Instance.Leaderboard.State);
            Assert.Equal(300, DataFramework.Instance.Leaderboard.CurrentScore);
        }

        [Fact]
        public void TheTournamentPageSendsStarsTheServerLacksAndThenShowsTheNewRanking()
        {
            StartInARunningTournament();
            Server("SyncUserProgress", "{}");
            // The score in the answer depends on whether SyncUserProgress was received: 2 before
            // it, 3 after. A final score of 3 therefore shows that the sync ran before the ranking
            // was fetched.
            AmazonLambdaClient.RegisterHandler("test:GetLeaderboardRanking", r => new InvokeResponse
            {
                Payload = new MemoryStream(Encoding.UTF8.GetBytes("{\"rewards\":[{\"minRank\":0,\"maxRank\":50,\"productId\":\"a\"}],\"ownRank\":0,\"targetSize\":50," +
                    "\"topRanks\":[{\"score\":" + (received.ContainsKey("SyncUserProgress") ? 3 : 2) + ",\"profileName\":\"Me\",\"isOwn\":true}]}"))
            });
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");
            var level = DataFramework.Instance.UserData.Progress.Worlds[0].Levels[0];
            // Three red stars on the first level, tagged with the running event id, are the stars
            // the server has not yet seen.
            level.RedStarTournamentId = DataFramework.Instance.Leaderboard.EventId;
            level.RedStarCount = 3;

            Assert.True(Startup.TapWhenThere("pageLeaderBoardButton"), "pageLeaderBoardButton");
            Startup.Run(1f);

            Assert.True(received.ContainsKey("SyncUserProgress"), "stars sent");
            Assert.Equal(3, DataFramework.Instance.Leaderboard.CurrentScore);
        }

        [Fact]
        public void ALockedWorldsSignDoesNotOpenItsCity()
        {
            // The shipped data: Rome, locked on a fresh save.
            Start();
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");
            // The device's back button leaves the city for the world map.
            Assert.True(Startup.TapWhenThere(Startup.BackKey));
            Startup.Run(1f);
            Assert.Equal("WorldMap []", Startup.Screen());

            // The tap on Rome's sign is expected to fail within 3 seconds, and the screen to stay
            // on the world map.
            Assert.False(Startup.TapWhenThere("CitySign_Rome(Clone)/cityButton", 3f), "Rome's sign");

            Assert.Equal("WorldMap []", Startup.Screen());
        }

        [Fact]
        public void AutoPopupsSkipAPopupThatCannotOpenAndHandEachItsData()
        {
            // Both popups are set to show at start; only PopupConnectNow is expected on the map,
            // so SpecialOffer is passed over.
            Start(c => c["popupConfiguration"] = AutoPopups("SpecialOffer", "ConnectNow"));

            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");

            Assert.Equal("LevelMap [PopupConnectNow]", Startup.Screen());
        }

        [Fact]
        public void TwoDaysAwayTheComebackStartsItsStreakAgainAndAClaimKeepsItToTheNextDay()
        {
            Start(c => c["popupConfiguration"] = AutoPopups("Comeback"));
            var settings = DataFramework.Instance.UserData.Settings;
            // The day number is counted from UTC ticks. The streak is set to start two days ago
            // with 3 days claimed and one day, -86400 seconds, overdue.
            int today = (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerDay);
            settings.CombebackStreakStartDay = today - 2;
            settings.CombebackStreakDaysClaimed = 3;
            settings.ComebackStreakSecondsRemaining = -86400f;

            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");
            Assert.Equal("LevelMap [PopupComeBack]", Startup.Screen());
            // Opening the popup resets the claimed days to 0. A claim then makes it 1 and moves
            // the start day to today.
            Assert.Equal(0, settings.CombebackStreakDaysClaimed);
            // The popup's claim button, as it calls its handler.
            UnityEngine.Object.FindObjectOfType<PopupComeBack>().OnClaim();
            Startup.Run(1f);

            Assert.Equal(1, settings.CombebackStreakDaysClaimed);
            Assert.Equal(today, settings.CombebackStreakStartDay);
            // 86400 seconds is one day, so a remainder above it reaches into the next day.
            Assert.True(settings.ComebackStreakSecondsRemaining > 86400f, "the streak lasts to the next day's end");
        }

        [Fact]
        public void AContinueThatDoesNotEndTheLossIsOfferedAgain()
        {
            Start();
            Engine.LoadScene("MahjongScene");
            Startup.Run(0.5f);
            var controller = MahjongSceneManager.Instance.GameController;
            var level = Resources.Load<LevelData>("Levels/Paris_03");
            controller.StartLevel(level, new LevelContext { butterflySeed = new Seed { seed = 3 }, butterflyCount = 1 });
            Startup.Run(level.GoalDefinition.TimedSecondsToClear + 1);
            // Running out of time shows PopupContinue while the screen reads as the Loading scene.
            Assert.Equal("Loading [PopupContinue]", Startup.Screen());

            // A power-up that does not bring the time back, used as the continue popup uses it: accepted, then closed.
            controller.OnContinueAccepted(SpecialType.Shuffle);
            // After closing, the time is still up, so the continue popup is expected back one
            // second later.
            PopupManager.Instance.ClosePU(false);
            Startup.Run(1f);

            Assert.Equal("Loading [PopupContinue]", Startup.Screen());
        }

        [Fact]
        public void ALaunchFromANotificationIsReported()
        {
            // Registered before the first scene loads; the plugin call answers with notification
            // JSON whose title is Hearts.
            Start(beforeLoad: () => AndroidJavaPlugins.Register("com.melvolor.mahjongcity.NotificationHandler", "getNotificationJsonString",
                args => "{\"title\":\"Hearts\",\"message\":\"Your hearts are full\",\"isPush\":\"False\"}"));
            string title = null;
            // The handler keeps the notification title for the final check.
            DataFramework.Instance.AnalyticsDataDispatcher.StartedFromLocalNotification += e => title = e.NotificationData.Title;
            Startup.Run(5f);

            // Reported as the app gets the focus back.
            Engine.Focus(false);
            Engine.Focus(true);
            Startup.Run(1f);

            Assert.Equal("Hearts", title);
        }

        [Fact]
        public void APurchaseReachesTheStoreUnderItsStoreId()
        {
            // The first product's storeId is changed in the cached configuration, and the
            // StoreBuyGoods request must carry it.
            Start(c => c["products"][0]["price"]["storeId"] = "store.gold_small", server: true);
            Server("StoreBuyGoods", "{}");
            UnityPurchasing.StandInPaid = true;
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");
            Assert.True(Startup.TapWhenThere("pageStoreButton"), "pageStoreButton");

            // The first gold pack's buy button, as it calls its handler.
            var store = UnityEngine.Object.FindObjectOfType<PageStore>();
            ((Component)HudTests.Get(store, "goldItems")).GetComponentsInChildren<ShopItem>()[0].Button.onClick.Invoke();
            // One second after the click, the payload the server received for StoreBuyGoods must
            // contain the changed store id.
            Startup.Run(1f);

            Assert.Contains("store.gold_small", received["StoreBuyGoods"].ToJson());
        }

        [Fact]
        public void LogsCachedOverTwoRunsAreSavedReadable()
        {
            // Runs of the player, each a process of its own, as the game keeps static state after its quit.
            for (int run = 0; run < 2; run++)
            {
                // Each run starts dotnet on Player.dll from the test output folder, with this
                // test's save folder and 3 seconds to run. Standard output is read to the end
                // before WaitForExit, so a full pipe cannot stall the child process.
                var start = new ProcessStartInfo("dotnet") { UseShellExecute = false, RedirectStandardOutput = true };
                foreach (var arg in new[] { Path.Combine(AppContext.BaseDirectory, "Player.dll"), "--save", save, "--seconds", "3" })
                {
                    start.ArgumentList.Add(arg);
                }
                using (var player = Process.Start(start))
                {
                    player.StandardOutput.ReadToEnd();
                    player.WaitForExit();
                }
            }

            // The saved PlayerPrefs.json holds CachedLogs as a JSON string, which is parsed a
            // second time. At least two entries are expected after the two runs, and the assertion
            // message shows what was found.
            var prefs = JsonMapper.ToObject(File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));
            var logs = JsonMapper.ToObject((string)prefs["CachedLogs"]);

            Assert.True(logs.Count >= 2, logs.ToJson());
        }

        [Fact]
        public void TheMenuMusicPlaysFromTheTitle()
        {
            Start();
            // Five seconds on the title give the audio time to start before the AudioController's
            // members are read.
            Startup.Run(5f);

            var audio = UnityEngine.Object.FindObjectOfType<AudioController>();
            Assert.NotNull(audio);
            Assert.NotNull(HudTests.Get(audio, "menuMusic"));
            // The music source's clip must be the same menuMusic object, compared by reference.
            Assert.Same(HudTests.Get(audio, "menuMusic"), ((AudioSource)HudTests.Get(audio, "musicSource")).clip);
        }

        [Fact]
        public void TheDebugMenuPlaysTheTestLevel()
        {
            Start();
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");

            // The tester menu of the debug build in the menu scene: its button opens it, its play button plays.
            Assert.True(Startup.TapWhenThere("DebugMenu"), "DebugMenu");
            // A butterfly level: the map's world need not hold the menu's reference level.
            ((UnityEngine.UI.Text)HudTests.Get(UnityEngine.Object.FindObjectOfType<DebugMenu>(), "butterflyInput")).text = "1";
            Assert.True(Startup.TapWhenThere("OnPlayLevel"), "OnPlayLevel");

            // Pressing play in the debug menu is expected to open PopupPlay over the level map.
            Assert.Equal("LevelMap [PopupPlay]", Startup.Screen());
        }
    }
}
