/*
 * A world's configuration as a ScriptableObject: its levels, difficulty curve, barrier
 * collections, landmarks and collectable indices per gate, exposed through properties. From this
 * data it picks a target win chance and a seed for a level, and finds collectable counts across
 * barrier collections. It also unlocks the landmark reached by a new star total and marks
 * collectables claimed in a WorldSetting. GetDeepCopy clones the levels and shares the difficulty
 * curve.
 */
namespace Belrino.Mahjong
{
    using System;
    using System.Linq;
    using System.Xml.Serialization;
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.Assertions;

    public class WorldData : ScriptableObject, IHashable
    {
        [SerializeField] AnimationCurve difficultyCurve;
        [SerializeField] string worldName;
        [SerializeField] string flagName;

        [SerializeField] LevelData[] levels;

        [SerializeField] int[] collectablesForFirstGate;
        [SerializeField] int[] collectablesForSecondGate;
        [SerializeField] int[] collectablesForNextWorld;

        [SerializeField] BarrierCollection[] barrierCollections;
        [SerializeField] LandmarkData[] landmarks;
        [SerializeField] WorldQualityDefinition qualityDefinition;

        [SerializeField] AquireableCollectibleData[] acquirableCollectables;
        public string LastError {
            get;
            private set;
        }

        [SerializeField] string hashString;

        public string[] Hashes
        {
            get {
                // A new one-element array around hashString on every call.
                return new[]
                {
                    hashString
                };
            }
        }

        public BarrierCollection[] BarrierCollections {
            get {
                return barrierCollections;
            }
        }

        public LevelData[] Levels {
            get {
                return levels;
            }
            set {
                levels = value;
            }
        }

        public string WorldName {
            get {
                return worldName;
            }
        }


        public string FlagName {
            get {
                return flagName;
            }
        }

        public CollectableData GetCollectibleData(int souvenierIndex) {
            // Nullable so a missing match can be detected. The loops never stop early, so when
            // several collections hold the index the last match is returned.
            CollectableData? collection = null;
            for (var i = 0; i < barrierCollections.Length; i++) {
                for (var j = 0; j < barrierCollections[i].collectables.Length; j++) {
                    if (barrierCollections[i].collectables[j].index == souvenierIndex) {
                        collection = barrierCollections[i].collectables[j];
                    }
                }
            }
            // With no match the assert fails, and if execution goes on, reading Value of the empty
            // nullable throws.
            Assert.IsTrue(collection != null, "collection != null");
            return collection.Value;
        }

        public AnimationCurve DifficultyCurve {
            get {
                return difficultyCurve;
            }
        }

        public LandmarkData[] Landmarks {
            get {
                return landmarks;
            }
        }

        public WorldQualityDefinition QualityDefinition {
            get {
                return qualityDefinition;
            }
        }

        public int CollectablesLength {
            get {
                // Any of the three arrays being null makes this throw.
                return CollectablesForFirstGate.Length + CollectablesForSecondGate.Length +
                    CollectablesForNextWorld.Length;
            }
        }

        public int[] CollectablesForGateIndex(uint index) {
            // Indices 0, 1 and 2 map to the first gate, the second gate and the next world; any
            // other index gets null once past the assert.
            Assert.IsTrue(index < 3, "index < 3 (was " + index + ")");
            if (index == 0) {
                return CollectablesForFirstGate;
            }
            if (index == 1) {
                return CollectablesForSecondGate;
            }
            if (index == 2) {
                return CollectablesForNextWorld;
            }
            return null;
        }

        public int[] CollectablesForFirstGate {
            get {
                return collectablesForFirstGate;
            }
        }

        public int[] CollectablesForSecondGate {
            get {
                return collectablesForSecondGate;
            }
        }

        public int[] CollectablesForNextWorld {
            get {
                return collectablesForNextWorld;
            }
        }

        public LevelData this[int index] {
            get {
                if (Levels == null) {
                    return null;
                }

                // ElementAtOrDefault returns null for an index out of range instead of throwing,
                // while the setter throws for such an index.
                return Levels.ElementAtOrDefault(index);
            }
            set {
                if (levels == null) {
                    return;
                }
                levels[index] = value;
            }
        }

        public Seed GetSeedForLevel(LevelData level, bool retryThresholdReached, bool alreadyWon, bool useZeroBucketProbability = true) {
            // The seed comes from the level's seed intervals for the computed win chance, so each
            // call can differ, including through the zero bucket roll.
            return level.SeedIntervals.GetRandomSeedForWinChance(GetTargetWinChanceForLevel(level, retryThresholdReached, alreadyWon, useZeroBucketProbability));
        }

        public float GetTargetWinChanceForLevel(LevelData level, bool retryThresholdReached, bool alreadyWon, bool useZeroBucketProbability = true){
            float winChance;
            // Hard levels use HardLevelDifficulty after a win. Before a win they use
            // HardLevelDifficultyBeforeWon once the retry threshold is reached, and otherwise the
            // smallest of SeedIntervals.IntervalSteps.
            if (level.IsHard || level.IsHiddenHard) {
                // Hard Level
                if (alreadyWon) {
                    winChance = level.HardLevelDifficulty;
                } else {
                    // hard level and player can't win unless he uses a skip.
                    winChance = retryThresholdReached ? level.HardLevelDifficultyBeforeWon : SeedIntervals.IntervalSteps.Min();
                }
            } else {
                // Normal Level
                var levelIndex = (float)GetLevelIndex(level) / (Levels.Length-1);
                // Normal levels map their position to 0..1 and evaluate the curve there, clamped
                // to 0..1, then add the level's modifier. For example, index 5 of 11 levels gives
                // 5/10 = 0.5.
                var distAdjustedDifficulty = Mathf.Clamp(DifficultyCurve.Evaluate(levelIndex), 0, 1);
                winChance = distAdjustedDifficulty + level.NormalLevelDifficultyModifier;
            }

            // With probability ZeroBucketProbability the chance is forced to 0, whichever branch
            // ran above.
            if (useZeroBucketProbability && UnityEngine.Random.value < level.ZeroBucketProbability) {
                winChance = 0;
            }

            // zero chance should win chance should be 0. Otherwise it should be a positive value
            if (!Mathf.Approximately(winChance, 0)) {
                // Values not approximately 0 are clamped to 0.01..1, so 1.2 becomes 1 and -0.3 or
                // 0.004 become 0.01. Values within Approximately of 0 pass through unchanged.
                winChance = Mathf.Max(0.01f, winChance);
                winChance = Mathf.Min(1f, winChance);
            }
            return winChance;
        }

        public int GetLevelIndex(LevelData data) {
            // Position of the first match in levels; -1 when absent, which the assert reports.
            var firstOccurance = levels.ToList().IndexOf(data);
            Debug.Assert(firstOccurance != -1 , "The LevelData" + worldName + data.name + " is not indexed" );
            return firstOccurance;
        }

        public bool IsGuided(int barrierindex) {
            return BarrierCollections[barrierindex].isGuided;
        }

        public bool Valid() {
            LastError = string.Empty;
            // Fails with LastError set when there are no levels; otherwise each level runs
            // CheckAsserts and the result is true.
            if (Levels == null || Levels.Length == 0) {
                LastError = "No levels in world.";
                return false;
            }
            var levelCount = 1 ;
            foreach (var level in Levels) {
                level.CheckAsserts();
                ++levelCount;
            }

            return true;
        }


        public void UpdateData(WorldData other) {
            if (other == this || other == null) {
                return; // Don't update your self.
            }
        }

        public List <int> AcquirableCollectables(int levelIndex){
            return acquirableCollectables[levelIndex].acquirableCollectables;
        }

        public static WorldData GetDeepCopy(WorldData origin)
        {
            var clone = ScriptableObject.CreateInstance<WorldData>();

            // Each level is Instantiated into its own object. The difficulty curve reference is
            // shared, and every other field of the clone keeps its default.
            var cloneLevels = new LevelData[origin.levels.Length];
            for (int i = 0; i < cloneLevels.Length; i++)
            {
                var completeLevel = UnityEngine.Object.Instantiate(origin.levels[i]);

                cloneLevels[i] = completeLevel;
            }

            clone.levels = cloneLevels;
            clone.difficultyCurve = origin.difficultyCurve;

            return clone;
        }

        /// <returns>true if new stamp was unlocked</returns>
        public bool UnlockLandmark(int oldStarCount, int newStarCount, WorldSetting currentWorld) {
            // The first landmark needing more stars than newStarCount; null when none does.
            var nextLandmark = landmarks.FirstOrDefault(l => l.StarsNeeded > newStarCount);

            if (oldStarCount >= newStarCount) {
                return false;
            }

            // Index of the landmark just before that one, or the last landmark when none needs
            // more. With StarsNeeded 3, 6, 9: 7 stars gives index 1, 10 gives 2, and 2 gives -1,
            // which returns false. Only this one landmark is checked, so a jump past several
            // thresholds unlocks at most one.
            var index = (nextLandmark == null ? landmarks.Length : Array.IndexOf(landmarks, nextLandmark)) - 1;
            if (index < 0) {
                return false;
            }
            // currentWorld.Landmarks is indexed in parallel with landmarks; one already unlocked
            // or claimed is left as it is.
            if (!currentWorld.Landmarks[index].Unlocked && !currentWorld.Landmarks[index].Claimed) {
                currentWorld.Landmarks[index].Unlocked = true;
                return true;
            }

            return false;
        }

        public void UpdateCollectionClaimStati(WorldSetting setting){
            for (int i = 0; i < setting.Collection.Collectables.Count; i++) {
                // The loop index is used as the souvenir index, and |= means a claimed collectable
                // never becomes unclaimed.
                setting.Collection.Collectables[i].Claimed |= setting.Collection.Collectables[i].Amount >= GetCollectibleData(i).count;
            }
        }
    }
}
