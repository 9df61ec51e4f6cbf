/*
 * Holds one world's progress: its levels, landmarks and collection as child settings, plus rules
 * derived from them. Unlocked and ProgressAtGateIndex read the shared UserProgress, which must be
 * assigned before either is used. The gate checks combine the world's level scores and claimed
 * gates with level indices from the game config.
 */
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class WorldSetting : MapSetting
    {
        public LevelSetting CurrentLevel
        {
            get
            {
                // Starts from the first level, so levels must not be empty, then keeps the last
                // unlocked level in list order.
                var current = levels[0];
                foreach (var l in levels)
                {
                    if (l.Unlocked)
                    {
                        current = l;
                    }
                }

                return current;
            }
        }

        public SettingsList<LevelSetting> Levels { get { return levels; } }
        public SettingsList<LandmarkSetting> Landmarks { get { return landmarks; } }
        public CollectionSetting Collection { get { return collection; } }
        public UserProgress UserProgress { private get; set; }

        public override int StarCount
        {
            get
            {
                // A world's own star value is fixed at 0 and writes are ignored. Totals come from
                // WorldStarCount instead.
                return 0;
            }

            set
            {
            }
        }

        public override bool Unlocked
        {
            get
            {
                if (Index == 0)
                {
                    return true;
                }

                Assert.IsTrue(Index < UserProgress.Worlds.Count, "Index < UserProgress.Worlds.Count");
                var prevWorld = UserProgress.Worlds[Index - 1];
                // The previous world must have its next-world reward claimed and a nonzero best
                // score on its final level.
                var unlocked = prevWorld.Collection.NextWorldClaimed && prevWorld.Levels.Count > 0 && prevWorld.Levels[prevWorld.Levels.Count - 1].MaxScore > 0;
                return unlocked;
            }
        }

        private readonly SettingsList<LevelSetting> levels = new SettingsList<LevelSetting>("level");

        private readonly SettingsList<LandmarkSetting> landmarks = new SettingsList<LandmarkSetting>("landmarks");
        private readonly CollectionSetting collection = new CollectionSetting();

        public WorldSetting()
        {
            AddSetting(levels);
            AddSetting(landmarks);
            AddSetting(collection);
        }

        public int WorldStarCount()
        {
            int starCount = 0;
            foreach (var level in Levels)
            {
                starCount += level.StarCount;
            }

            return starCount;
        }

        public int WorldRedStarCount(int eventId)
        {
            int starCount = 0;
            foreach (var level in Levels)
            {
                // Only stars earned under the given tournament count toward its total.
                if (level.RedStarTournamentId == eventId)
                {
                    starCount += level.RedStarCount;
                }
            }

            return starCount;
        }

        /// <summary>
        /// Get an index of a gate, where one needs to be triggered
        /// </summary>
        /// <returns>-1 if no gate.</returns>
        public int ProgressAtGateIndex()
        {
            int maxWorld = UserProgress.MaxWorld;
            int maxLevel = UserProgress.MaxLevel;
            // If progress is already past this world, none of its gates can be pending.
            if (maxWorld > Index)
            {
                return -1;
            }

            // Gates sit on the level just before each gated level and on the final level. For
            // example, a first gated index of 10 means gate 0 triggers once MaxLevel is 9, level 9
            // has been scored and gate 0 is unclaimed. Gates are tried in order, and the first
            // pending one is returned.
            int gateIndex = Setting.GameConfig.Worlds.FirstGatedLevelIndex(Index) - 1;
            if (maxLevel == gateIndex && Levels[gateIndex].MaxScore > 0 && !Collection.GateIndexClaimed(0))
            {
                return 0;
            }

            gateIndex = Setting.GameConfig.Worlds.SecondGatedLevelIndex(Index) - 1;
            if (maxLevel == gateIndex && Levels[gateIndex].MaxScore > 0 && !Collection.GateIndexClaimed(1))
            {
                return 1;
            }

            gateIndex = Setting.GameConfig.Worlds.GetLevelCount(Index) - 1;
            if (maxLevel == gateIndex && Levels[gateIndex].MaxScore > 0 && !Collection.GateIndexClaimed(2))
            {
                return 2;
            }

            return -1;
        }
    }
}
