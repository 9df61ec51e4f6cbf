/*
 * Serializable wrappers nest int lists up to three levels deep for Unity, alongside a barrier
 * collection. Its Generate fills the collectables from the given indices, rolls how many
 * collectible hits each level to play gets, and spreads the total over the collectables. Generate
 * rerolls until every collectable has the same count, giving up after 1001 passes.
 */
namespace Belrino.Mahjong
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using UnityEngine;

    // stupid, but necessary because unity does not support serialized list with serialized lists inside them
    [System.Serializable]
    public class IntListWrapper {
        public List<int> innerList = new List<int>();
        public void Add(int value) {
            innerList.Add(value);
        }
    }

    [System.Serializable]
    public class IntListListWrapper {
        public List<IntListWrapper> innerList = new List<IntListWrapper>();
        public void Add(IntListWrapper value) {
            innerList.Add(value);
        }
    }

    [System.Serializable]
    public class IntListListListWrapper {
        public List<IntListListWrapper> innerList = new List<IntListListWrapper>();
        public void Add(IntListListWrapper value) {
            innerList.Add(value);
        }
    }

    [Serializable]
    public class BarrierCollection
    {

        public CollectableData[] collectables;

        public bool isGuided; // used in world selection to show the right icon
        public int guidedSkippedSouvenierIndex;

        public int collectibleCount; // how many different collectibles are there to collect?
        public int levelsToPlayCount; // how many barriers should be there at the end of this collection
        public int chanceOne;
        public int chanceTwo;
        public int chanceThree;
        public int chanceFour; // remaining is 0 ;
        public int toRemove; // remember to cange it in the xml as well:  3rd person on world landingpage "reduce" text


        public int[] hitList;

        public IntListListListWrapper fixedHitLists;

        public void Generate(int[] data)
        {
            bool stillTooEasy = true;

            int generatorCount = 0;

            while (stillTooEasy)
            {
                collectables = new CollectableData[data.Length];
                for (int i = 0; i < data.Length; i++)
                {
                    // CollectableData is a value type, so each array slot is written in place.
                    collectables[i].index = data[i];
                }

                collectibleCount = data.Length;

                List<int> tempList = new List<int>();
                for (int i = 0; i < levelsToPlayCount; i++)
                {
                    tempList.Add(i);
                }


                toRemove = 0;
                hitList = new int[levelsToPlayCount];

                for (int i = 0; i < hitList.Length; i++)
                {
                    // Range with int bounds excludes the max, so the roll is 1 to 100. The chances
                    // are tested from chanceFour down and act as cumulative thresholds: with
                    // chanceFour 10 and chanceThree 30, a roll of 25 gives 3. The first level
                    // always gets 1.
                    int random = UnityEngine.Random.Range(1, 101);
                    if (i == 0)
                    {
                        hitList[i] = 1;
                    }
                    else if (random <= chanceFour)
                    {
                        hitList[i] = 4;
                    }
                    else if (random <= chanceThree)
                    {
                        hitList[i] = 3;
                    }
                    else if (random <= chanceTwo)
                    {
                        hitList[i] = 2;
                    }
                    else if (random <= chanceOne)
                    {
                        hitList[i] = 1;
                    }
                    else
                    {
                        hitList[i] = 0;
                    }

                }




                int totalCollLevelCount = 0;
                int previousLevelCounter = 0;
                for (int i = 0; i < hitList.Length; i++)
                {
                    // Three zeros in a row turn the third into 1 and restart the count, so no run
                    // of zero-hit levels is longer than two.
                    previousLevelCounter = (hitList[i] == 0) ? previousLevelCounter + 1 : 0;
                    if (previousLevelCounter == 3)
                    {
                        hitList[i] = 1;
                        previousLevelCounter = 0;
                    }

                    totalCollLevelCount += hitList[i];
                }

                // Integer split of the total: 11 hits over 3 collectables gives 3 each with
                // remainder 2, and the last two get one extra, giving 3, 4, 4. An empty data array
                // makes this division throw.
                int remainingHits = totalCollLevelCount / collectibleCount;
                int remainingX = totalCollLevelCount - (remainingHits * collectibleCount);
                for (int i = 0; i < collectibleCount; i++)
                {
                    collectables[i].count = remainingHits;
                    if (i >= collectibleCount - remainingX)
                    {
                        collectables[i].count++;
                    }
                }

                // Counts differ only when the total does not divide evenly, so the loop ends once
                // it does or when the pass limit is hit.
                stillTooEasy = collectables.Any(c => c.count != collectables[0].count);
                if (generatorCount >= 1000)
                    stillTooEasy = false;

                generatorCount++;
            }
        }
    }
}
