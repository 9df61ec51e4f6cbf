/*
 * Maps collectable qualities to rarity values and chooses level seeds by win chance.
 * WorldQualityDefinition looks up the rarity set for a quality. SeedIntervals splits the 0–1
 * win-chance range into buckets bounded by IntervalSteps and keeps a serialized array of seed
 * lists in the same order as those buckets. When asked for a seed, it searches outward from the
 * requested chance for the nearest bucket that holds at least five seeds.
 */
using System.Linq;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    [System.Serializable]
    public class WorldQualityDefinition
    {
        [SerializeField]
        private System.Collections.Generic.List<QualityRarityDefinition> qualityRarityDefinitions;

        [System.Serializable]
        public class QualityRarityDefinition
        {
            public CollectableQuality Quality
            {
                get
                {
                    return quality;
                }
            }

            public float Rarity
            {
                get
                {
                    return rarity;
                }
            }

            [SerializeField]
            private CollectableQuality quality;
            [SerializeField]
            private float rarity;
        }

        public float GetRarityForQuality(CollectableQuality quality)
        {
            // If a quality is listed more than once, the first matching entry wins. A quality with
            // no entry fails the assertion.
            var definition = qualityRarityDefinitions.FirstOrDefault(d => d.Quality == quality);
            Assert.IsTrue(definition != null, "definition != null");
            return definition.Rarity;
        }
    }

    [System.Serializable]
    public class SeedIntervals
    {
        /// <summary>
        /// These are the ascending upper bounds of the win-chance buckets: 0.05 apart up to 0.4,
        /// then 0.1 apart, with 0.999 separating near-certain from certain. Intervals is indexed by
        /// the same positions.
        /// </summary>
        public static readonly float[] IntervalSteps = { 0f, 0.05f, 0.1f, 0.15f, 0.2f, 0.25f, 0.3f, 0.35f, 0.4f, 0.5f, 0.6f, 0.7f, 0.8f, 0.9f, 0.999f, 1f };

        public SeedInterval[] Intervals
        {
            get
            {
                return intervals;
            }
            set
            {
                intervals = value;
            }
        }

        public bool SkipSampling
        {
            get
            {
                return skipSampling;
            }
            set
            {
                skipSampling = value;
            }
        }

        [SerializeField]
        private SeedInterval[] intervals;

        [SerializeField]
        private bool skipSampling;

        public Seed GetRandomSeedForWinChance(float winChance)
        {
            int intervalIndex = GetFilledIntervalIndexForWinChance(winChance);
            if (intervalIndex == -1)
            {
                UnityEngine.Debug.LogWarning("No seed for winChance found!");
                // When no bucket qualifies, a warning is logged and a seed value of 0 is returned
                // instead of throwing.
                return new Seed(){seed = 0};
            }

            return Intervals[intervalIndex].seeds.Random();
        }

        /// <summary>
        /// Returns the first bucket whose upper bound is at least winChance, so 0.27 gives index 6
        /// (bound 0.3). Negative values give 0, and anything above 1 falls through to the last
        /// index, 15.
        /// </summary>
        public static uint GetIntervalIndexForWinChance(float winChance)
        {
            for (uint i = 0; i < IntervalSteps.Length; i++)
            {
                if (winChance <= IntervalSteps[i])
                {
                    return i;
                }
            }

            return (uint)(IntervalSteps.Length - 1);
        }

        public bool HasWinChanceIntervalEnoughSeeds(float winChance)
        {
            uint intervalIndex = GetIntervalIndexForWinChance(winChance);
            // Intervals must have an entry at this index. Five seeds is the same threshold the
            // outward search uses.
            return Intervals[intervalIndex].seeds.Count >= 5;
        }

        public int GetFilledIntervalIndexForWinChance(float winChance)
        {
            // The offset grows by 0.01 per pass, and each pass tests below before above, so at
            // equal distance the lower bucket wins. Bucket 0 is accepted only when the request
            // itself is about 0, which keeps nonzero chances from falling into the zero bucket.
            for (float offset = 0; offset < 1f; offset += 0.01f)
            {
                uint intervalIndex = GetIntervalIndexForWinChance(winChance - offset);
                if (Intervals.Length > intervalIndex && Intervals[intervalIndex].seeds.Count >= 5)
                {
                    if (intervalIndex > 0 || Mathf.Approximately(winChance, 0))
                    {
                        return (int)intervalIndex;
                    }
                }

                intervalIndex = GetIntervalIndexForWinChance(winChance + offset);
                if (Intervals.Length > intervalIndex && Intervals[intervalIndex].seeds.Count >= 5)
                {
                    if (intervalIndex > 0 || Mathf.Approximately(winChance, 0))
                    {
                        return (int)intervalIndex;
                    }
                }
            }

            return -1;
        }
    }
}
