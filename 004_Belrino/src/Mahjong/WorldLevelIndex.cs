using System;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Structure representing a valid index into the Worlds tree.
    /// </summary>
    [Serializable]
    public struct WorldLevelIndex: IComparable
    {
        #region Properties

        private static readonly char SplitChar = '_';

        #endregion

        #region Public Properties

        public int worldIndex;
        public int levelIndex;

        #endregion

        #region Constructor

        public WorldLevelIndex(int world, int level)
        {
            worldIndex = world;
            levelIndex = level;
        }

        #endregion

        #region IComparable Implementation

        /// <summary>
        /// Compares the index with another generic object.
        /// </summary>
        /// <returns>0 if indices are equal, 1 if this index is greater than the other, -1 otherwise.</returns>
        /// <param name="other">Other.</param>
        public int CompareTo(object other)
        {
            Assert.IsTrue(other is WorldLevelIndex, "other is WorldLevelIndex");
            var o = ((WorldLevelIndex)other);

            // Sorts by world first, then by level: (1,0) is greater than (0,9).
            if (this.worldIndex == o.worldIndex && this.levelIndex == o.levelIndex)
            {
                return 0;
            }
            else if (this.worldIndex > o.worldIndex || (this.worldIndex == o.worldIndex && this.levelIndex > o.levelIndex))
            {
                return 1;
            }
            else
            {
                return -1;
            }
        }

        public bool IsFirstLevel()
        {
            return worldIndex == 0 && levelIndex == 0;
        }

        /// <summary>
        /// Increases this index by a specified number of levels. If final index is out of bounds of the old index, takes new value from the end of the array.
        /// </summary>
        public void IncreaseBy(int levelCount, Worlds worlds)
        {
            this.levelIndex += levelCount;

            // Carries any surplus into the following worlds. Example: worlds with 5 and 3 levels,
            // start at (0,3) and add 6. Level 9 becomes (1,4), then (2,1), which is past the end,
            // so it is clamped to (1,2), the last level.
            while (this.worldIndex < worlds.Length
                && this.levelIndex >= worlds[worldIndex].levelCount)
            {
                //Case that we've jumped past the end of the current world (can happen with *high* levelCount values).
                this.levelIndex -= worlds[worldIndex].levelCount;
                // A world with zero levels is skipped, because the level index stays at or above
                // 0.
                this.worldIndex++;

                //If our index is greater than the end of the world, clamp it.
                if (this.worldIndex >= worlds.Length)
                {
                    this.worldIndex = (worlds.Length - 1);
                    // After clamping, the level is less than the level count, so the loop ends.
                    this.levelIndex = worlds[worldIndex].levelCount - 1;
                    Debug.LogWarning("WorldLevelIndex - IncreaseBy: Out of worldData-range! Next Level set to: " + this);
                }
            }
        }

        /// <summary>
        /// Converts the current world/level index to string.
        /// </summary>
        /// <returns>The string.</returns>
        public override string ToString()
        {
            // Produces "world_level", the format that Parse reads, e.g. "2_15".
            return "" + worldIndex + WorldLevelIndex.SplitChar + levelIndex;
        }

        /// <summary>
        /// Increases the specified index by a given number of levels. This function does not change the value of "index" parameter, but returns
        /// a new index with the modified value. If final index is out of bounds of the old index, takes new value from the end of the array.
        /// </summary>
        /// <returns>Copy of edited index.</returns>
        /// <param name="index">Index.</param>
        /// <param name="levelCount">Level count.</param>
        /// <param name="worlds">Worlds.</param>
        public static WorldLevelIndex IncreaseBy(WorldLevelIndex index, int levelCount, Worlds worlds)
        {
            // index is a copy of the argument, since this is a struct, so the caller's value does
            // not change.
            index.IncreaseBy(levelCount, worlds);
            return index;
        }

        #endregion

        #region Public Static Methods

        /// <summary>
        /// Parses a valid world / level index out of a string.
        /// </summary>
        /// <returns>The parse.</returns>
        /// <param name="parsableString">Parsable string.</param>
        public static WorldLevelIndex Parse(string parsableString)
        {
            // Only integers are accepted and the string must contain exactly one separator; a
            // negative level such as "1_-2" still parses.
            string[] stringParts = parsableString.Split(WorldLevelIndex.SplitChar);

            Assert.IsTrue(stringParts != null && stringParts.Length == 2, "stringParts != null && stringParts.Length == 2");
            int worldIndex;
            bool parsed = Int32.TryParse(stringParts[0], out worldIndex);
            Assert.IsTrue(parsed, "parsed");

            int levelIndex;
            parsed = Int32.TryParse(stringParts[1], out levelIndex);
            Assert.IsTrue(parsed, "parsed");

            return new WorldLevelIndex(worldIndex, levelIndex);
        }

        public static WorldLevelIndex Min(WorldLevelIndex a, WorldLevelIndex b)
        {
            // When the two are equal, a is returned.
            return a.CompareTo(b) <= 0 ? a : b;
        }

        #endregion

        #region Operator overloading for convenience

        public static bool operator>=(WorldLevelIndex a, WorldLevelIndex b)
        {
            return a.CompareTo(b) >= 0;
        }

        public static bool operator<=(WorldLevelIndex a, WorldLevelIndex b)
        {
            return a.CompareTo(b) <= 0;
        }

        public static bool operator>(WorldLevelIndex a, WorldLevelIndex b)
        {
            return a.CompareTo(b) > 0;
        }

        public static bool operator<(WorldLevelIndex a, WorldLevelIndex b)
        {
            return a.CompareTo(b) < 0;
        }

        #endregion
    }
}
