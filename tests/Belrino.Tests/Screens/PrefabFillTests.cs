using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Amazon.S3;
using Belrino.Mahjong;
using Belrino.Tests.Data;
using LitJson;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Belrino.Tests.Screens
{
    /// <summary>
    /// What the engine and SDK stand-ins give the game, as Unity and the SDK would: each field its own object, no guessed
    /// subclass, prefab references as assets, server answers on a later frame, logger faults logged.
    /// </summary>
    [Collection("Engine")]
    public class PrefabFillTests : IDisposable
    {
        /// <summary>
        /// A new GUID for each instance, so each test has its own save folder.
        /// </summary>
        private readonly string save = Path.Combine(Path.GetTempPath(), "belrino-fill-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled by OnLog with each exception's message and stack trace, for as long as the test
        /// runs.
        /// </summary>
        private readonly List<string> exceptions = new List<string>();

        public PrefabFillTests()
        {
            Application.logMessageReceived += OnLog;
        }

        public void Dispose()
        {
            Application.logMessageReceived -= OnLog;
            AmazonS3Client.LocalRoot = null;
            DataFrameworkSetup.Stop();
            if (Directory.Exists(save))
            {
                Directory.Delete(save, true);
            }
        }

        private void OnLog(string condition, string stackTrace, LogType type)
        {
            // Only logs of type Exception are kept; warnings and errors are ignored.
            if (type == LogType.Exception)
            {
                exceptions.Add(condition + " " + stackTrace);
            }
        }

        private static T Field<T>(object target, string name)
        {
            // Walks from the runtime type up through its base types, because GetField with these
            // flags does not return private fields declared on a base class.
            for (var type = target.GetType(); ; type = type.BaseType)
            {
                var field = type.GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
                if (field != null)
                {
                    // The first match wins, so a field on a derived class hides one of the same
                    // name further up.
                    return (T)field.GetValue(target);
                }
            }
        }

        /// <summary>
        /// From the player's start to the city map, as the player taps.
        /// </summary>
        private void EnterCityMap()
        {
            // The shipped data with this instance's save, then a tap on play from the first scene.
            Startup.Setup(PopupManagerTests.DataFolder(), save);
            Engine.LoadScene(Startup.FirstScene);
            Assert.True(Startup.TapWhenThere("playButtonObject"), "playButtonObject");
        }

        [Fact]
        public void ThePlayPopupsThreeBoostsAreThreeAndChoosingOneStartsOnlyIt()
        {
            EnterCityMap();
            var user = DataFramework.Instance.UserData;
            // The bomb boost tutorial is marked played, and one bombs boost and one highlight
            // boost are added to the stock.
            user.Progress.PlayedFTUEs = new List<string> { typeof(BombBoostFTUE).Name };
            user.Consumables.AddBoostAmount(BoostTypes.TwoAdditionalBombs, 1, true);
            user.Consumables.AddBoostAmount(BoostTypes.HighlightPlayableTiles, 1, true);
            Assert.True(Startup.TapWhenThere("Level1/button"), "Level1/button");
            var popup = UnityEngine.Object.FindObjectOfType<PopupPlay>();
            // The popup's three boost fields, read by name.
            var boosts = new[] { "bombBoost", "scoreBoost", "highlightBoost" }.Select(b => Field<InterfaceBoost>(popup, b)).ToArray();
            // Three distinct selection buttons show that each boost was filled with its own object
            // rather than sharing one.
            Assert.Equal(3, boosts.Select(b => Field<InterfaceSelectButton>(b, "selection")).Distinct().Count());
            // Exactly one rewarded-ad behaviour exists, of the type PlayPUHighlightBoost.
            Assert.IsType<PlayPUHighlightBoost>(popup.GetComponentsInChildren<RewardedAdLoadingBehaviour>(true).Single());

            // Only the bomb boost is selected, so starting the level uses the bombs (1 to 0) and
            // leaves the highlight boost at 1.
            popup.OnBombBoostSelected(Field<InterfaceSelectButton>(boosts[0], "selection"));
            Assert.True(Startup.TapWhenThere("Play/playButton"), "Play/playButton");

            Assert.Equal(0, user.Consumables.GetBoostAmount(BoostTypes.TwoAdditionalBombs));
            Assert.Equal(1, user.Consumables.GetBoostAmount(BoostTypes.HighlightPlayableTiles));
        }

        [Fact]
        public void TheContinuePopupHoldsOnePowerUpOfEachKindAndATimeContinueBoughtWithGoldAddsTime()
        {
            Startup.Setup(PopupManagerTests.DataFolder(), save);
            // One second lets the framework start before the mahjong scene is loaded.
            Startup.Run(1f);
            Engine.LoadScene("MahjongScene");
            Startup.Run(0.5f);
            var controller = MahjongSceneManager.Instance.GameController;
            // The time-continue tutorial is marked played, so the continue popup offers its plain
            // purchase.
            DataFramework.Instance.UserData.Progress.SetContinueFTUEPlayedSetting(SpecialType.Time, true);
            var level = Resources.Load<LevelData>("Levels/Paris_03");
            controller.StartLevel(level, new LevelContext { butterflySeed = new Seed { seed = 3 }, butterflyCount = 1 });
            Startup.Run(level.GoalDefinition.TimedSecondsToClear + 1);
            Assert.Contains("Continue", Startup.Screen());
            var popup = UnityEngine.Object.FindObjectOfType<PopupContinue>();
            var powerUps = popup.GetComponentsInChildren<PowerUpBase>(true);
            // Sorted by name: one bomb, one shuffle and one time power-up, and no other.
            Assert.Equal(new[] { typeof(PowerUpBomb), typeof(PowerUpShuffle), typeof(PowerUpTime) }, powerUps.Select(p => p.GetType()).OrderBy(t => t.Name));

            DataFramework.Instance.UserData.Consumables.Gold = 1000;
            // Pressed with 1000 gold, so the time continue can be bought.
            popup.OnPowerUpButtonPressed();
            Startup.Run(1f);

            Assert.False(controller.Model.TimeIsUp);
            // Time is running again and some gold has been spent.
            Assert.True(DataFramework.Instance.UserData.Consumables.Gold < 1000);
        }

        [Fact]
        public void AShuffleContinueOnAStuckBoardMovesItsTilesIntoAMove()
        {
            // The shipped data and a board stuck from its start: each face's second tile lies under its first.
            string source = PopupManagerTests.DataFolder();
            // The shipped data is copied whole into a new "stuck" folder, so one extra level can
            // be added without touching the repository.
            string data = DataFrameworkSetup.NewFolder("stuck");
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                // Each file's folder is recreated under the same relative path before the copy.
                Directory.CreateDirectory(Path.GetDirectoryName(Path.Combine(data, Path.GetRelativePath(source, file))));
                File.Copy(file, Path.Combine(data, Path.GetRelativePath(source, file)));
            }
            // Paris_01 is the template; only its tile list is replaced.
            var stuck = JsonMapper.ToObject(File.ReadAllText(Path.Combine(source, "Resources", "Levels", "Paris_01.json")));
            // Each entry reads "x,y,z,face"; for example "4,1,0,Dots1" becomes a 2 by 2 tile at
            // position (4,1,0) with face Dots1. Each face has a tile at z 0 and another at z 1 on
            // the same spot.
            stuck["tiles"] = JsonMapper.ToObject("[" + string.Join(",", new[] { "4,1,0,Dots1", "4,1,1,Dots1", "8,1,0,Bamboo1", "8,1,1,Bamboo1" }.Select(tile =>
            {
                string[] t = tile.Split(',');
                return "{\"bounds\":{\"position\":{\"x\":" + t[0] + ",\"y\":" + t[1] + ",\"z\":" + t[2] + "},\"size\":{\"width\":2,\"height\":2,\"depth\":0}},\"faceType\":\"" + t[3] + "\"}";
            })) + "]");
            // Saved as Stuck.json under Resources/Levels, so it loads as "Levels/Stuck".
            File.WriteAllText(Path.Combine(data, "Resources", "Levels", "Stuck.json"), stuck.ToJson());
            Startup.Setup(data, save);
            Startup.Run(1f);
            Engine.LoadScene("MahjongScene");
            Startup.Run(0.5f);
            var controller = MahjongSceneManager.Instance.GameController;
            DataFramework.Instance.UserData.Progress.SetContinueFTUEPlayedSetting(SpecialType.Shuffle, true);
            controller.StartLevel(Resources.Load<LevelData>("Levels/Stuck"), new LevelContext { butterflySeed = new Seed { seed = 3 }, butterflyCount = 1 });
            Startup.Run(1f);
            Assert.Contains("Continue", Startup.Screen());
            // No playable pair from the start, which is why the continue popup is already open.
            Assert.Null(controller.Model.GetPlayablePair());

            DataFramework.Instance.UserData.Consumables.Gold = 1000;
            // With the shuffle tutorial marked played and 1000 gold, the continue button buys the
            // shuffle.
            Assert.True(Startup.TapWhenThere("Continue/continueButton"));

            Assert.NotNull(controller.Model.GetPlayablePair());
            // The shuffle moves tiles without adding or removing any, so all four remain.
            Assert.Equal(4, controller.Model.Tiles.Count());
        }

        [Fact]
        public void FivePlayPopupsInOneRunShowTheirSouvenirs()
        {
            EnterCityMap();
            // Level1 is tapped five times in one run, and each tap must end with the play popup on
            // screen.
            for (int i = 0; i < 5; i++)
            {
                Assert.True(Startup.TapWhenThere("Level1/button"), "Level1/button");
                Assert.EndsWith("[PopupPlay]", Startup.Screen());
            }

            // None of the five openings logged an exception mentioning "instantiate".
            Assert.DoesNotContain(exceptions, e => e.Contains("instantiate"));
        }

        [Fact]
        public void AConfigurationAnswerThatNamesS3FilesLoadsThem()
        {
            // The hook runs before the framework starts. It points S3 at a local folder holding a
            // one-row localization CSV in bucket belrino-test, and answers the configuration
            // Lambda with the shipped configuration (heart maxCount changed to 7) plus that CSV's
            // S3 URL.
            DataFrameworkSetup.Start(beforeStart: persistent =>
            {
                AmazonS3Client.LocalRoot = Path.Combine(save, "s3");
                Directory.CreateDirectory(Path.Combine(AmazonS3Client.LocalRoot, "belrino-test"));
                File.WriteAllText(Path.Combine(AmazonS3Client.LocalRoot, "belrino-test", "Localization.csv"), "Key,Type,Desc,English\nbutton_level,Text,,Stage {0}");
                var configuration = JsonMapper.ToObject(File.ReadAllText(DataFrameworkSetup.RepoFile("004_Belrino/Data/GameConfiguration.json")));
                configuration["goods"]["heart"]["maxCount"] = 7;
                var reply = new JsonData();
                reply["localization"] = "https://s3.amazonaws.com/belrino-test/Localization.csv";
                reply["gameConfiguration"] = configuration;
                AmazonLambdaClient.RegisterHandler(DataFrameworkSetup.GetConfigurationArn,
                    r => new InvokeResponse { Payload = new MemoryStream(Encoding.UTF8.GetBytes(reply.ToJson())) });
            });
            var loader = DataFramework.Instance.GameConfig.ConfigLoader;
            // Steps frames until the loader reports the server configuration as received.
            Assert.True(Social.SocialSetup.StepUntil(() => loader.ServerConfigurationsReceived));
            // One more second gives the loader time to read the CSV file the answer named.
            Startup.Run(1f);

            // The key now reads the CSV's English text, so the S3 file was loaded.
            Assert.Equal("Stage {0}", I2.Loc.ScriptLocalization.Get("button_level"));
            Assert.Equal(7, DataFramework.Instance.GameConfig.Goods.heart.maxCount);
        }

        private class FailingLogger : ILogger
        {
            /// <summary>
            /// Off while the logger is added, then switched on so only later log calls throw.
            /// </summary>
            public bool Failing;

            public void Log(LogInfo logInfo)
            {
                if (Failing)
                {
                    throw new InvalidOperationException("the logger failed");
                }
            }
        }

        private static IEnumerator LogOnTheNextFrame()
        {
            // Yielding once moves the warning into the next frame's coroutine step, so the logger
            // throws in the middle of a frame.
            yield return null;
            Debug.LogWarning("logged inside a frame");
        }

        [Fact]
        public void AnExceptionInALoggerIsLoggedAndTheFramesGoOn()
        {
            var framework = DataFrameworkSetup.Start();
            var logger = new FailingLogger();
            Logger.AddLogger(logger);
            logger.Failing = true;
            // Console output is captured so the test can read what the logging wrote.
            var console = Console.Out;
            var output = new StringWriter();
            Console.SetOut(output);
            int frame = Time.frameCount;
            try
            {
                framework.StartCoroutine(LogOnTheNextFrame());
                Engine.Step();
                Engine.Step();
            }
            finally
            {
                // The console is restored even if a step throws.
                Console.SetOut(console);
            }

            // Both steps completed despite the logger throwing.
            Assert.Equal(frame + 2, Time.frameCount);
            Assert.Contains("logged inside a frame", output.ToString());
            // The logger's exception is written to the console along with the warning.
            Assert.Contains("InvalidOperationException: the logger failed", output.ToString());
        }

        [Fact]
        public void TheDebugMenuListsTheTestLevelsInItsDropdown()
        {
            Startup.Setup(PopupManagerTests.DataFolder(), save);
            // The menu is built directly as a root object rather than loaded with a scene.
            var menu = Engine.BuildRoot(typeof(DebugMenu)).GetComponent<DebugMenu>();

            // Building the menu logged no exception that mentions DebugMenu.
            Assert.DoesNotContain(exceptions, e => e.Contains("DebugMenu"));
            var levels = Field<Dropdown>(menu, "levelDropdown");
            // The dropdown's item text has best fit enabled.
            Assert.True(levels.itemText.resizeTextForBestFit);
            // Every TestLevel level has one dropdown option.
            Assert.Equal(Resources.LoadAll<LevelData>("TestLevel").Length, levels.options.Count);
        }
    }
}
