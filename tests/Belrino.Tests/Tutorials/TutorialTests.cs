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
    public class TutorialTests
    {
        static readonly WorldLevelIndex TimeLevel = new WorldLevelIndex { worldIndex = 0, levelIndex = 2 };

        static FTUEManager Start(bool restart = false)
        {
            DataFrameworkSetup.Start(restart, persistent => File.WriteAllText(
                Path.Combine(Path.GetDirectoryName(persistent), "data", "Resources", "FTUEData.json"),
                "{\"$type\":\"Belrino.Mahjong.FTUEData\",\"ftues\":[{\"ftue\":\"Belrino.Mahjong.TimeFTUE\",\"wLIndex\":{\"worldIndex\":0,\"levelIndex\":2}}]}"));
            Engine.RegisterPrefab("PopupManager", () => Engine.BuildRoot(typeof(PopupManager)));
            Engine.RegisterPrefab("AudioController", () => Engine.BuildRoot(typeof(AudioController)));
            Engine.RegisterPrefab("FTUEManager", () => Engine.BuildRoot(typeof(FTUEManager), "FTUEManager"));
            new GameObject("Main Camera").AddComponent<Camera>().tag = "MainCamera";
            return FTUEManager.Instance;
        }

        static void Run(float seconds)
        {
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
            Assert.False(manager.HasLevelBoundFTUE<TimeFTUE>(new WorldLevelIndex { worldIndex = 0, levelIndex = 3 }));

            var goal = new GameObject("TimeGoal");
            manager.StartFTUE<TimeFTUE>(new TimeFTUEData { timeGoal = goal, playButton = new GameObject("Play") });
            Run(2);
            Assert.True(manager.IsRunningFTUE<TimeFTUE>());

            Assert.True(manager.StepCurrentFTUE<FTUEBase>(new FTUEBaseData { gameState = FTUEGameState.Interaction }));
            Run(2);
            Assert.False(manager.IsRunningFTUE<TimeFTUE>());
            Assert.False(manager.HasLevelBoundFTUE<TimeFTUE>(TimeLevel));

            manager = Start(restart: true);
            Assert.True(manager.HasPlayedFTUE<TimeFTUE>());
            Assert.False(manager.HasLevelBoundFTUE<TimeFTUE>(TimeLevel));
        }

        [Fact]
        public void TheContinueTutorialStepsOnItsClickAreaAndSavesItsOwnFlag()
        {
            var manager = Start();
            bool continued = false;
            var continueButton = new GameObject("ContinueButton").AddComponent<Button>();
            continueButton.onClick.AddListener(() => continued = true);

            manager.StartFTUE<ContinueFTUE>(new ContinueFTUEData { continueButton = continueButton, type = SpecialType.Bomb });
            Assert.False(Engine.Tap("FTUEClickArea"));
            Run(1.5f);
            Assert.True(Engine.Tap("FTUEClickArea"));
            Run(1);

            Assert.True(continued);
            Assert.False(manager.IsRunningFTUE<ContinueFTUE>());
            var progress = DataFramework.Instance.UserData.Progress;
            Assert.True(progress.GetContinueFTUEPlayedSetting(SpecialType.Bomb));
            Assert.False(progress.GetContinueFTUEPlayedSetting(SpecialType.Shuffle));
            Assert.False(manager.HasPlayedFTUE<ContinueFTUE>());
        }

        [Fact]
        public void TheFirstLevelTutorialFollowsThePlayButtonAndTheLevelToTheWin()
        {
            var manager = Start();
            bool played = false;
            var playButton = new GameObject("PlayButton").AddComponent<Button>();
            playButton.onClick.AddListener(() =>
            {
                played = true;
                manager.StepCurrentFTUE<FTUEBase>(new FTUEBaseData { gameState = FTUEGameState.EnterLevel });
            });
            manager.StartFTUE<FirstLvlFTUE>(new FirstLevelFTUEData { button = playButton, ftueAnchor = new GameObject("Goals") });
            Run(2);
            Assert.True(Engine.Tap("FTUEClickArea"));
            Assert.True(played);

            // Only the marked tile may be chosen first; a match before a selection is refused.
            Assert.True(manager.AllowTileClick(new TilePosition(4, 1)));
            Assert.False(manager.AllowTileClick(new TilePosition(6, 1)));
            Assert.False(manager.StepCurrentFTUE<FTUEBase>(new FTUEBaseData { gameState = FTUEGameState.Match }));
            foreach (var state in new[] { FTUEGameState.Selection, FTUEGameState.Match, FTUEGameState.Match })
            {
                Assert.True(manager.StepCurrentFTUE<FTUEBase>(new FTUEBaseData { gameState = state }));
                Run(1.5f);
            }
            Assert.False(manager.HasPlayedFTUE<FirstLvlFTUE>());
            Assert.True(manager.StepCurrentFTUE<FTUEBase>(new FTUEBaseData { gameState = FTUEGameState.Won }));
            Run(2);

            Assert.True(manager.HasPlayedFTUE<FirstLvlFTUE>());
            Assert.False(manager.IsRunningFTUE<FirstLvlFTUE>());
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

            Assert.Equal(bombs + 3, consumables.GetPowerUpAmount(SpecialType.Bomb));
            Assert.True(manager.HasPlayedFTUE<PowerUpsFTUE>());
            Assert.False(manager.StepCurrentFTUE<FTUEBase>(new FTUEBaseData { gameState = FTUEGameState.Interaction }));
            for (int i = 0; i < 3; i++)
            {
                Run(7);
                Assert.True(Engine.Tap("FTUEClickArea"));
            }
            Run(2);

            Assert.Equal(new[] { "Bomb", "Shuffle", "Hint" }, pressed);
            Assert.False(manager.IsRunningFTUE<PowerUpsFTUE>());
        }
}
}
