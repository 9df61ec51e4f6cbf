using System;
using System.Diagnostics;
using System.IO;
using LitJson;
using Xunit;

namespace Belrino.Tests.Start
{
    /// <summary>
    /// The player's walk through the start, run as the README runs it: the player program in a process of its
    /// own (the game keeps static state), on the shipped data, with a fresh save folder.
    /// </summary>
    public class WalkTests : IDisposable
    {
        readonly string save = Path.Combine(Path.GetTempPath(), "belrino-walk-" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            if (Directory.Exists(save))
            {
                Directory.Delete(save, true);
            }
        }

        /// <summary>Runs the built player with the taps and returns what it printed.</summary>
        static string Play(string save, params string[] taps)
        {
            var start = new ProcessStartInfo("dotnet")
            {
                RedirectStandardOutput = true,
                UseShellExecute = false
            };
            start.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Player.dll"));
            foreach (var arg in new[] { "--save", save, "--seconds", "20" })
            {
                start.ArgumentList.Add(arg);
            }
            foreach (var tap in taps)
            {
                start.ArgumentList.Add("--tap");
                start.ArgumentList.Add(tap);
            }
            using (var player = Process.Start(start))
            {
                string output = player.StandardOutput.ReadToEnd();
                player.WaitForExit();
                Assert.True(player.ExitCode == 0, output);
                return output;
            }
        }

        /// <summary>The progress the game saved in the save folder's PlayerPrefs.</summary>
        static JsonData SavedProgress(string save)
        {
            var prefs = JsonMapper.ToObject(File.ReadAllText(Path.Combine(save, "PlayerPrefs.json")));
            return JsonMapper.ToObject((string)prefs["UserProgress"]);
        }

        [Fact]
        public void ThePlayerWinsTheFirstLevelAndBothThisAndTheNextRunHaveTheSecondUnlocked()
        {
            string output = Play(save, "playButtonObject", "Level2/button", "Level1/button", "Play/playButton",
                "Tile_4_1_0", "Tile_12_1_0", "Tile_6_1_0", "Tile_10_1_0", "Tile_8_1_0", "Tile_8_5_0", "giftsAnchor/giftPrefab(Clone)", "giftSection/contButton", "Level2/button");

            Assert.Contains("screen: Loading", output);
            Assert.Contains("tapped playButtonObject, screen: LevelMap []", output);
            Assert.Contains("no Level2/button to tap", output);
            Assert.Contains("tapped Level1/button, screen: LevelMap [PopupPlay]", output);
            Assert.Contains("tapped Play/playButton, screen: GameBoard []", output);
            Assert.Contains("tapped Tile_8_5_0, screen: GameBoard [PopupWinCeremony]", output);
            Assert.Contains("tapped giftsAnchor/giftPrefab(Clone), screen: GameBoard [PopupWinCeremony]", output);
            Assert.Contains("tapped giftSection/contButton, screen: LevelMap []", output);
            Assert.Contains("tapped Level2/button, screen: LevelMap [PopupPlay]", output);
            var progress = SavedProgress(save);
            Assert.Equal("1", (string)progress["maxLevel"]);
            Assert.NotEqual("0", (string)progress["world.0.level.0.starCount"]);

            output = Play(save, "playButtonObject", "Level2/button");

            // Level 2 reached: the rate popup opens by itself at the start.
            Assert.Contains("tapped playButtonObject, screen: LevelMap [PopupRateMe]", output);
            Assert.Contains("tapped Level2/button, screen: LevelMap [PopupRateMe,PopupPlay]", output);
        }
    }
}
