/*
 * Drives FTUEManager tutorials directly, mostly with plain GameObjects and Buttons as their
 * targets. Start writes the shipped tutorial list as a resource, starts the framework, registers
 * the manager prefabs and adds a main camera, then returns FTUEManager.Instance. Run advances game
 * time in 0.1 s frames. Passing restart: true starts the framework again, and the tests use it to
 * check what was saved as played. The last test uses the full player and the real first level
 * instead.
 */
using System.IO;
using Belrino.Mahjong;
using Belrino.Tests.Data;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Belrino.Tests.Tutorials
{
    /// <summary>
    /// Tutorials run by FTUEManager: started, stepped by taps and game events, saved as played.
    /// </summary>
    [Collection("Engine")]
    public class TutorialTests : System.IDisposable
    {
        public void Dispose()
        {
            DataFrameworkSetup.Stop();
        }

        /// <summary>
        /// The indices are zero-based, so this is the first world's third level.
        /// </summary>
        static readonly WorldLevelIndex TimeLevel = new WorldLevelIndex { worldIndex = 0, levelIndex = 2 };

        static FTUEManager Start(bool restart = false)
        {
            // The shipped tutorial list.
            DataFrameworkSetup.WriteResource("FTUEData.json", File.ReadAllText(DataFrameworkSetup.RepoFile("004_Belrino/Data/Resources/FTUEData.json")));
            // The restart flag goes to DataFrameworkSetup.Start; a test passes true to start again
            // after a tutorial has been played.
            DataFrameworkSetup.Start(restart);
            Engine.RegisterPrefab("PopupManager", () => Engine.BuildRoot(typeof(PopupManager)));
            Engine.RegisterPrefab("AudioController", () => Engine.BuildRoot(typeof(AudioController)));
            Engine.RegisterPrefab("FTUEManager", () => Engine.BuildRoot(typeof(FTUEManager), "FTUEManager"));
            // The camera gets the MainCamera tag, which is the tag Camera.main looks for.
            new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
            return FTUEManager.Instance;
        }

        static void Run(float seconds)
        {
            // Two seconds, for example, come to about twenty steps of 0.1 s.
            for (float t = 0; t < seconds; t += 0.1f)
            {
                Engine.Step(0.1f);
            }
        }

        [Fact]
        public void ALevelBoundTutorialIsOfferedOnItsLevelUntilPlayedAlsoAfterARestart()
        {
            var manager = Start();
            Assert.True(manager.HasLevelBoundFTUE<TimeFTUE>(TimeLevel));
            // The time tutorial is bound to level index 2 only; index 3 does not offer it.
            Assert.False(manager.HasLevelBoundFTUE<TimeFTUE>(new WorldLevelIndex { worldIndex = 0, levelIndex = 3 }));

            var goal = new GameObject("TimeGoal");
            manager.StartFTUE<TimeFTUE>(new TimeFTUEData { timeGoal = goal, playButton = new GameObject("Play") });
            Run(2);
            Assert.True(manager.IsRunningFTUE<TimeFTUE>());

            // A step with the Interaction game state ends the time tutorial, after which its level
            // no longer offers it.
            Assert.True(manager.StepCurrentFTUE<FTUEBase>(new FTUEBaseData { gameState = FTUEGameState.Interaction }));
            Run(2);
            Assert.False(manager.IsRunningFTUE<TimeFTUE>());
            Assert.False(manager.HasLevelBoundFTUE<TimeFTUE>(TimeLevel));

            // After the restart, the played record comes back from the save and the level still
            // does not offer the tutorial.
            manager = Start(restart: true);
            Assert.True(manager.HasPlayedFTUE<TimeFTUE>());
            Assert.False(manager.HasLevelBoundFTUE<TimeFTUE>(TimeLevel));
        }

        [Fact]
        public void TheContinueAndRewardedVideoTutorialsSaveTheirOwnFlags()
        {
            var manager = Start();
            bool continued = false;
            var continueButton = new GameObject("ContinueButton").AddComponent<Button>();
            continueButton.onClick.AddListener(() => continued = true);

            manager.StartFTUE<ContinueFTUE>(new ContinueFTUEData { continueButton = continueButton, type = SpecialType.Bomb });
            // The click area does not exist until the tutorial has run for a while, so the first
            // tap fails and the one after 1.5 s succeeds.
            Assert.False(Engine.Tap("FTUEClickArea"));
            Run(1.5f);
            Assert.True(Engine.Tap("FTUEClickArea"));
            Run(1);

            // The tap on the click area reaches the continue button's own listener.
            Assert.True(continued);
            Assert.False(manager.IsRunningFTUE<ContinueFTUE>());
            var progress = DataFramework.Instance.UserData.Progress;
            Assert.True(progress.GetContinueFTUEPlayedSetting(SpecialType.Bomb));
            Assert.False(progress.GetContinueFTUEPlayedSetting(SpecialType.Shuffle));
            // The continue tutorial keeps a flag for each power-up type in the progress, not the
            // general played record, which is why Bomb is set while Shuffle and the played record
            // are not.
            Assert.False(manager.HasPlayedFTUE<ContinueFTUE>());

            // The rewarded-video tutorial, declined on its first bubble, keeps its own flag too.
            manager.StartFTUE<RewardedVideoFTUE>(new RewardedVideoFTUEData { type = RewardedVideoType.FreeGold, clickTarget = continueButton });
            Run(2);
            // The decline button on the first bubble ends the rewarded-video tutorial, and only
            // the FreeGold flag is set.
            Assert.True(Engine.Tap("nayButton"));
            Run(1);
            Assert.False(manager.IsRunningFTUE<RewardedVideoFTUE>());
            Assert.True(progress.GetRewardedVideoFTUEPlayedSetting(RewardedVideoType.FreeGold));
            Assert.False(progress.GetRewardedVideoFTUEPlayedSetting(RewardedVideoType.FreeHeart));
        }

        [Fact]
        public void ThePowerUpTutorialGrantsItsItemsAndStepsOnEachPowerUpButton()
        {
            var manager = Start();
            var consumables = DataFramework.Instance.UserData.Consumables;
            int bombs = consumables.GetPowerUpAmount(SpecialType.Bomb);
            var pressed = new System.Collections.Generic.List<string>();
            System.Func<string, Button> button = name =>
            {
                var b = new GameObject(name).AddComponent<Button>();
                b.onClick.AddListener(() => pressed.Add(name));
                return b;
            };
            manager.StartFTUE<PowerUpsFTUE>(new PowerUpsFTUEData { bombButton = button("Bomb"), hintButton = button("Hint"), shuffleButton = button("Shuffle") });

            // Starting the tutorial grants three bombs and records it as played at once.
            Assert.Equal(bombs + 3, consumables.GetPowerUpAmount(SpecialType.Bomb));
            Assert.True(manager.HasPlayedFTUE<PowerUpsFTUE>());
            // The power-ups tutorial does not take an Interaction step, so the step call returns
            // false.
            Assert.False(manager.StepCurrentFTUE<FTUEBase>(new FTUEBaseData { gameState = FTUEGameState.Interaction }));
            // Each of the three rounds waits seven seconds for the click area and then taps it,
            // which presses the next power-up button.
            for (int i = 0; i < 3; i++)
            {
                Run(7);
                Assert.True(Engine.Tap("FTUEClickArea"));
            }
            Run(2);

            // The buttons are pressed as Bomb, Shuffle, Hint, which is not the order in which they
            // were passed in.
            Assert.Equal(new[] { "Bomb", "Shuffle", "Hint" }, pressed);
            Assert.False(manager.IsRunningFTUE<PowerUpsFTUE>());
        }

        [Fact]
        public void TheFirstLevelTutorialIsSteppedByTheLevelsOwnSelectionMatchesAndWin()
        {
            Player.Startup.Setup(DataFrameworkSetup.RepoFile("004_Belrino/Data"), DataFrameworkSetup.NewFolder("ftue"));
            Player.Startup.Run(1f);
            Engine.LoadScene("MahjongScene");
            Player.Startup.Run(0.5f);
            var controller = MahjongSceneManager.Instance.GameController;
            var manager = FTUEManager.Instance;
            var playButton = new GameObject("PlayButton").AddComponent<Button>();
            // The play button steps the tutorial with EnterLevel and then starts Paris_01 with
            // seed 3, so the board is the same on every run.
            playButton.onClick.AddListener(() =>
            {
                manager.StepCurrentFTUE<FTUEBase>(new FTUEBaseData { gameState = FTUEGameState.EnterLevel });
                controller.StartLevel(Resources.Load<LevelData>("Levels/Paris_01"), new LevelContext { testSeed = new Seed { seed = 3 } });
            });
            manager.StartFTUE<FirstLvlFTUE>(new FirstLevelFTUEData { button = playButton, ftueAnchor = new GameObject("Goals") });
            Player.Startup.Run(2f);
            Assert.True(Engine.Tap("FTUEClickArea"));
            Player.Startup.Run(0.5f);

            // Only the marked tile can be taken while the tutorial leads: the free match of the one it points at is not.
            Assert.True(Engine.Tap("Tile_12_1_0"));
            Assert.True(Engine.Tap("Tile_4_1_0"));
            Assert.Equal(0, controller.Model.MatchesDone);
            // After each tap, 1.5 s of frames let the tutorial move its mark to the next tile
            // before the next tap.
            Player.Startup.Run(1.5f);
            foreach (var tile in new[] { "Tile_12_1_0", "Tile_6_1_0", "Tile_10_1_0", "Tile_8_1_0", "Tile_8_5_0" })
            {
                Assert.True(Engine.Tap(tile), tile);
                Player.Startup.Run(1.5f);
            }

            Assert.Equal(GameState.Won, controller.Model.State);
            Assert.True(manager.HasPlayedFTUE<FirstLvlFTUE>());
            Assert.False(manager.IsRunningFTUE<FirstLvlFTUE>());
        }
}
}
