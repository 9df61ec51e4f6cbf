/*
 * Covers the level rules. MakeWorlds builds a Worlds asset with one world for each level count
 * given, so that WorldLevelIndex.IncreaseBy can step across worlds. The other two tests check
 * which interval SeedIntervals takes a seed from, and the hit list that BarrierCollection.Generate
 * produces.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Belrino.Mahjong;
using UnityEngine;
using Xunit;

namespace Belrino.Tests.Library
{
    /// <summary>
    /// Level indices, seed choice and barrier generation.
    /// </summary>
    [Collection("Engine")]
    public class LevelRulesTests
    {
        private static Worlds MakeWorlds(params int[] levelCounts)
        {
            var parameters = ScriptableObject.CreateInstance<GameParametersObject>();
            // maxWorlds on the parameters equals the number of worlds passed in, and each world is
            // named "w" followed by its level count.
            Data.DataFrameworkSetup.HandIn(parameters, "maxWorlds", levelCounts.Length);
            var worlds = ScriptableObject.CreateInstance<Worlds>();
            Data.DataFrameworkSetup.HandIn(worlds, "worlds", levelCounts.Select(c => new Worlds.InternalWorldData { worldName = "w" + c, levelCount = c }).ToArray());
            Data.DataFrameworkSetup.HandIn(worlds, "gameParameters", parameters);
            return worlds;
        }

        [Fact]
        public void WorldLevelIndexParsesComparesAndCarriesIntoTheNextWorld()
        {
            var index = WorldLevelIndex.Parse("2_15");
            Assert.Equal(new WorldLevelIndex(2, 15), index);
            Assert.Equal("2_15", index.ToString());
            // Indices order by world first, so level 0 of world 1 ranks above level 9 of world 0.
            Assert.True(new WorldLevelIndex(1, 0) > new WorldLevelIndex(0, 9));
            Assert.True(new WorldLevelIndex(1, 3) <= new WorldLevelIndex(1, 3));

            var worlds = MakeWorlds(5, 3);
            // With worlds of 5 and 3 levels, (0,3) + 1 is (0,4), the last level of world 0, and +
            // 2 carries over to (1,0); + 6 would run past (1,2) and stops there.
            Assert.Equal(new WorldLevelIndex(1, 0), WorldLevelIndex.IncreaseBy(new WorldLevelIndex(0, 3), 2, worlds));
            // Past the last level the index stays on the last level of the last world.
            Assert.Equal(new WorldLevelIndex(1, 2), WorldLevelIndex.IncreaseBy(new WorldLevelIndex(0, 3), 6, worlds));
        }

        [Fact]
        public void SeedComesFromTheNearestIntervalHoldingFiveSeeds()
        {
            var intervals = new SeedIntervals
            {
                Intervals = SeedIntervals.IntervalSteps.Select(s => new SeedInterval { seeds = new List<Seed>() }).ToArray()
            };
            // With every interval empty there is no seed to give, and the result is seed 0.
            Assert.Equal(0, intervals.GetRandomSeedForWinChance(0.12f).seed);

            // 0.12 falls in the interval up to 0.15; while that one is short the one up to 0.1 serves.
            intervals.Intervals[2].seeds.AddRange(Enumerable.Range(10, 5).Select(i => new Seed { seed = i }));
            Assert.InRange(intervals.GetRandomSeedForWinChance(0.12f).seed, 10, 14);

            intervals.Intervals[3].seeds.AddRange(Enumerable.Range(20, 4).Select(i => new Seed { seed = i }));
            Assert.InRange(intervals.GetRandomSeedForWinChance(0.12f).seed, 10, 14);
            intervals.Intervals[3].seeds.Add(new Seed { seed = 24 });
            Assert.InRange(intervals.GetRandomSeedForWinChance(0.12f).seed, 20, 24);
        }

        [Fact]
        public void GeneratedBarriersShareTheHitsEvenly()
        {
            // The chance values are only inputs here; the test checks the shape of the result, not
            // the odds.
            var barrier = new BarrierCollection { levelsToPlayCount = 12, chanceOne = 60, chanceTwo = 30, chanceThree = 10, chanceFour = 5 };
            barrier.Generate(new[] { 7, 8, 9 });

            // There is one collectable for each index passed in, in order, and each has the same
            // count. The 12 hits sum to three times that count, and the first level always gets a
            // hit.
            Assert.Equal(new[] { 7, 8, 9 }, barrier.collectables.Select(c => c.index));
            Assert.Equal(3, barrier.collectibleCount);
            Assert.Equal(12, barrier.hitList.Length);
            Assert.Equal(1, barrier.hitList[0]);
            Assert.All(barrier.collectables, c => Assert.Equal(barrier.collectables[0].count, c.count));
            Assert.Equal(barrier.hitList.Sum(), 3 * barrier.collectables[0].count);
            // Never three levels in a row without a hit.
            for (var i = 2; i < barrier.hitList.Length; i++)
            {
                Assert.True(barrier.hitList[i - 2] + barrier.hitList[i - 1] + barrier.hitList[i] > 0);
            }
        }
    }
}
