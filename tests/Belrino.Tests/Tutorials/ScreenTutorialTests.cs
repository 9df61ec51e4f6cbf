using System;
using System.IO;
using System.Reflection;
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
    public class ScreenTutorialTests
    {
        private static string TempFolder(string name)
        {
            return Path.Combine(Path.GetTempPath(), "belrino-" + name + "-" + Guid.NewGuid().ToString("N"));
        }

        /// <summary>
        /// The shipped data with a second world, Rome: copies of Paris's bundles (its levels), with a map of its own.
        /// </summary>
        private static string TwoWorldsData()
        {
            string source = PopupManagerTests.DataFolder();
            string data = TempFolder("twoworlds");
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                string relative = Path.GetRelativePath(source, file);
                string text = File.ReadAllText(file);
                Write(Path.Combine(data, relative), text);
                if (relative.StartsWith("StreamingAssets"))
                {
                    Write(Path.Combine(data, relative.Replace("paris", "rome")), text.Replace("\"Paris\"", "\"Rome\"").Replace("Paris_levels", "Rome_levels"));
                }
            }

            Action<string, Action<JsonData>> edit = (name, change) =>
            {
                string path = Path.Combine(data, "Resources", name);
                var json = JsonMapper.ToObject(File.ReadAllText(path));
                change(json);
                File.WriteAllText(path, json.ToJson());
            };
            edit("Worlds.json", json =>
            {
                var rome = JsonMapper.ToObject(json["worlds"][0].ToJson());
                rome["worldName"] = "Rome";
                json["worlds"].Add(rome);
            });
            edit("GameParametersObject.json", json => json["maxWorlds"] = 2);
            edit("CitySignPrefabs.json", json => json["citySigns"].Add("CitySign_Rome"));
            edit("assetBundleConfiguration.json", json =>
            {
                foreach (var key in new[] { "rome.worlddata", "rome.world" })
                {
                    json["hashMap"][key] = "0001";
                    json["includedKeys"].Add(key);
                }
            });
            return data;
        }

        private static void Write(string path, string text)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        [Fact]
        public void TheWorldUnlockTutorialPointsAtTheNextCitysSignWhoseTapSavesItAndOpensThatCity()
        {
            Startup.Setup(TwoWorldsData(), TempFolder("worldunlock"));
            Engine.RegisterPrefab("CitySign_Rome", () => Engine.BuildRoot(typeof(CitySign), "CitySign_Rome"));
            Engine.RegisterPrefab("Rome_levels", () => new GameObject("Rome_levels"));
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
            Startup.Setup(PopupManagerTests.DataFolder(), TempFolder("tournament"));
            // A running tournament open from the first level, as the server delivered it earlier.
            var configuration = JsonMapper.ToObject(PlayerPrefs.GetString("GameConfiguration"));
            configuration["leaderboard"]["startDate"] = DateTime.UtcNow.AddDays(-1).ToString(DataFramework.DateTimeFormat);
            configuration["leaderboard"]["endDate"] = DateTime.UtcNow.AddDays(1).ToString(DataFramework.DateTimeFormat);
            configuration["ui"]["leaderboards"]["minLevel"] = 0;
            PlayerPrefs.SetString("GameConfiguration", configuration.ToJson());
            // The server's functions, which the game reads from its hidden resource, handed in; none answers.
            var framework = DataFramework.Instance;
            var lambdasJson = (string)typeof(DataFrameworkSetup).GetMethod("LambdasJson", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, null);
            Social.SocialSetup.Set(framework.AwsLambda, "lambdas", Lambdas.CreateFromJson(JsonMapper.ToObject(lambdasJson)));
            Amazon.Lambda.AmazonLambdaClient.ClearHandlers();
            Engine.LoadScene(Startup.FirstScene);
            Startup.Run(5f);

            // The status box's badges as the page's prefab holds them: one renderer per league, the top one among them.
            var badges = UnityEngine.Object.FindObjectOfType<PageLeaderBoard>().GetComponentInChildren<TournamentBadges>(true);
            HudTests.Set(badges, "sortedBadges", new[] { (SpriteRenderer)HudTests.Get(badges, "relegationBadge"), (SpriteRenderer)HudTests.Get(badges, "topBadge"),
                (SpriteRenderer)HudTests.Get(badges, "promotionBadge"), new GameObject().AddComponent<SpriteRenderer>(), new GameObject().AddComponent<SpriteRenderer>() });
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
