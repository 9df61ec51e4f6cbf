/*
 * Shows, in the win popup, the souvenirs that can be acquired at the finished level.
 * InjectLevelData first hides the container if the gate covering the level is already claimed. It
 * then loads that level's acquirable collectables, sets injected and refreshes the slots.
 * UpdateSlots does nothing until injected is set, and OnDisable clears the flag. Both lookups map
 * a souvenir index to its position in collectables, which is also its slot index.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class WinPUCollectionContainer : CollectionContainer
    {
        private bool injected = false;

        public void InjectLevelData(LevelData level)
        {
            // Deactivating here runs OnDisable and clears injected, but injected is set to true
            // again below in any case.
            CheckIfNeeded(level);

            collectables =
                DataFramework.Instance.AssetBundleManager.CurrentWorldData.AcquirableCollectables(level.WorldLevelIndex.levelIndex).ToArray();

            injected = true;

            UpdateSlots();
        }

        /// <summary>
        /// Asserts if the souvenir is not among the level's collectables.
        /// </summary>
        public Vector3 GetSouvenierTarget(int index)
        {
            var slotIndex = -1;
            for (var i = 0; i < collectables.Length; i++)
            {
                if (collectables[i] == index)
                {
                    slotIndex = i;
                    break;
                }
            }

            Assert.IsTrue(slotIndex >= 0, "slotIndex >= 0");

            return souvenirSlots[slotIndex].IconPos;
        }


        void CheckIfNeeded(LevelData level)
        {
            var world = level.WorldLevelIndex.worldIndex;
            var levelIndex = level.WorldLevelIndex.levelIndex;

            // Levels up to firstGatedLevelIndex map to gate 0 and levels up to
            // secondGatedLevelIndex map to gate 1. For example, with 10 and 20, level 15 maps to
            // gate 1 and level 25 to gate 2.
            uint gateIndex = 2; // third gate
            if (levelIndex <= GameConfig.Worlds[world].firstGatedLevelIndex)
            {
                gateIndex = 0;
            }
            else if (levelIndex <= GameConfig.Worlds[world].secondGatedLevelIndex)
            {
                gateIndex = 1;
            }

            var gateClaimed = DataFramework.Instance.UserData.Progress.Worlds[world].Collection.GateIndexClaimed(gateIndex);

            gameObject.SetActive(!gateClaimed);
        }

        void OnDisable()
        {
            injected = false;
        }

        public void IncreaseCollectableAmount(int index)
        {
            var slotIndex = -1;
            for (var i = 0; i < collectables.Length; i++)
            {
                if (collectables[i] == index)
                {
                    slotIndex = i;
                    break;
                }
            }

            // Unlike GetSouvenierTarget, an index that is not found is silently ignored.
            if (slotIndex >= 0)
            {
                var souvenirSlot = souvenirSlots[slotIndex];
                souvenirSlot.IncreaseAmount();
            }
        }

        protected override void OnEnable()
        {
            ticketUI.OnProcessChanged(null);
        }

        protected override void UpdateSlots()
        {
            // Slots are built only after InjectLevelData has supplied this level's collectables.
            if (injected)
            {
                base.UpdateSlots();
            }
        }
    }
}
