/*
 * Exercises UserProgress as a tree of settings keyed by dotted paths. The first test saves a tree
 * to a dictionary, loads it into a fresh tree, merges it back, and then loads a value that does
 * not parse. The second test records the paths that the root's Changed event reports for leaf
 * writes and for Reset.
 */
using System.Collections.Generic;
using Belrino.Mahjong;
using Xunit;

namespace Belrino.Tests.Library
{
    /// <summary>
    /// The user progress tree: keys built from the path, save and load through a dictionary,
    /// lists restoring their length, merge keeping the larger value, and Changed reaching the root.
    /// </summary>
    [Collection("Engine")]
    public class SettingsTreeTests
    {
        [Fact]
        public void ProgressSavesAndLoadsByPathAndMergeKeepsTheLarger()
        {
            var progress = new UserProgress();
            progress.MaxLevel = 3;
            progress.Worlds[1].Levels[3].MaxScore = 500;
            progress.Worlds[1].Collection.Collectables[0].Amount = 2;
            var saved = new Dictionary<string, string>();
            progress.SaveToDictionary(saved);

            // A key joins the path from the root: world and level indices, then the lower-case
            // field name, while the top-level value stays as maxLevel.
            Assert.Equal("3", saved["maxLevel"]);
            Assert.Equal("500", saved["world.1.level.3.maxscore"]);
            Assert.Equal("2", saved["world.1.collection.collectables.0.amount"]);

            var loaded = new UserProgress();
            loaded.LoadFromDictionary(saved);
            // Loading world.1.level.3 grows the lists to 2 worlds and 4 levels, and the created
            // level knows its own index, 3.
            Assert.Equal(2, loaded.Worlds.Count);
            Assert.Equal(4, loaded.Worlds[1].Levels.Count);
            Assert.Equal(3, loaded.Worlds[1].Levels[3].Index);
            Assert.Equal(500, loaded.Worlds[1].Levels[3].MaxScore);
            Assert.Equal(2, loaded.Worlds[1].Collection.Collectables[0].Amount);

            loaded.Worlds[1].Levels[3].MaxScore = 700;
            // Passing true merges: the 700 held beats the saved 500 and stays, while a held 100 is
            // raised to 500.
            loaded.LoadFromDictionary(saved, true);
            Assert.Equal(700, loaded.Worlds[1].Levels[3].MaxScore);

            loaded.Worlds[1].Levels[3].MaxScore = 100;
            loaded.LoadFromDictionary(saved, true);
            Assert.Equal(500, loaded.Worlds[1].Levels[3].MaxScore);

            // A value that does not parse is logged and the current one stays.
            saved["world.1.level.3.maxscore"] = "many";
            loaded.LoadFromDictionary(saved);
            Assert.Equal(500, loaded.Worlds[1].Levels[3].MaxScore);
        }

        [Fact]
        public void ChangesBubbleUpToTheRootOnlyWhenTheValueChanges()
        {
            var progress = new UserProgress();
            var changed = new List<string>();
            // Changed reaches the root with the changed setting, whose StringIdentifier is its
            // full path.
            progress.Changed += s => changed.Add(s.StringIdentifier);

            progress.Worlds[0].Levels[1].MaxScore = 10;
            // Writing the same value a second time raises nothing, so only one maxscore entry
            // comes from these two writes.
            progress.Worlds[0].Levels[1].MaxScore = 10;
            progress.Worlds[0].Collection.GateClaimed = true;
            // Reset raises Changed once for each setting that it returns to its default, in the
            // same order as the earlier writes.
            progress.Reset();

            Assert.Equal(new[] { "world.0.level.1.maxscore", "world.0.collection.gateClaimed", "world.0.level.1.maxscore", "world.0.collection.gateClaimed" }, changed);
        }
    }
}
