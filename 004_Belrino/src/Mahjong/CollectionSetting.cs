/*
 * Holds the persisted collection progress for a world: per-collectable amounts and claimed flags,
 * claim flags for three gates, and cursors into barrier hit lists from WorldData. Collectables
 * fill up through IncreaseCollectableAmount. GateClaimable checks whether all of a gate's required
 * collectables are claimed, and ClaimGateIndex then marks the gate and returns the level or world
 * unlock from UserProgress. ProgressHitList and ProgressFixedHitList hand out barrier values in a
 * repeating cycle whose position is stored between sessions.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class CollectionSetting : Setting
    {
        private readonly SettingsList<CollectableSetting> collectables = new SettingsList<CollectableSetting>("collectables");

        private readonly Setting<bool> gateClaimed = new Setting<bool>("gateClaimed", false);

        private readonly Setting<bool> secondGateClaimed = new Setting<bool>("secondGateClaimed", false);

        private readonly Setting<bool> nextWorldClaimed = new Setting<bool>("nextWorldClaimed", false);

        private readonly Setting<int> gateListPos = new Setting<int>("gateListPos", 0);
        private readonly Setting<int> fixedHitListPos = new Setting<int>("fixedHitListPos", 0);
        /// <summary>
        /// -1 means no fixed list has been picked yet; ProgressFixedHitList then picks one at
        /// random and keeps it.
        /// </summary>
        private readonly Setting<int> fixedHitList = new Setting<int>("fixedHitList", -1);

        public CollectionSetting()
        {
            Name = "collection";
            AddSetting(collectables);
            AddSetting(gateClaimed);
            AddSetting(secondGateClaimed);
            AddSetting(nextWorldClaimed);
            AddSetting(gateListPos);
            AddSetting(fixedHitListPos);
            AddSetting(fixedHitList);
        }

        public SettingsList<CollectableSetting> Collectables
        {
            get { return collectables; }
        }

        /// <summary>
        /// Must be set before ClaimGateIndex, which calls it to unlock the next level or world.
        /// </summary>
        public UserProgress UserProgress { private get; set; }

        public bool GateClaimed
        {
            get { return gateClaimed.Value; }
            set { gateClaimed.Value = value; }
        }

        public bool SecondGateClaimed
        {
            get { return secondGateClaimed.Value; }
            set { secondGateClaimed.Value = value; }
        }

        public bool NextWorldClaimed
        {
            get { return nextWorldClaimed.Value; }
            set { nextWorldClaimed.Value = value; }
        }

        public int GateListPos
        {
            get { return gateListPos.Value; }
            set { gateListPos.Value = value; }
        }

        public bool GateIndexClaimed(uint index)
        {
            Assert.IsTrue(index < 3, "index < 3");

            // Gate index 0 is the first gate, 1 the second gate and 2 the next world; any other
            // index reads as unclaimed.
            switch (index)
            {
                case 0:
                    return GateClaimed;
                case 1:
                    return SecondGateClaimed;
                case 2:
                    return NextWorldClaimed;
                default:
                    return false;
            }
        }

        public UserProgress.ProgressStruct ClaimGateIndex(uint index)
        {
            Assert.IsTrue(index < 3, "index < 3");
            Assert.IsTrue(!GateIndexClaimed(index), "!GateIndexClaimed(index)");

            switch (index)
            {
                case 0:
                    GateClaimed = true;
                    break;
                case 1:
                    SecondGateClaimed = true;
                    break;
                case 2:
                    NextWorldClaimed = true;
                    break;
            }

            var progress = new UserProgress.ProgressStruct();
            progress.HasGateProgress = true;
            progress.UnlockedGateIndex = (int) index;
            // Uses UserProgress, so it must have been assigned; the returned struct combines the
            // gate unlock with that level progress.
            progress.MergeLevelProgress(UserProgress.UnlockNextLevelOrWorld());

            return progress;
        }

        public int ProgressHitList(WorldData data, int index)
        {
            // One cursor is shared by every barrier collection and wraps by the current list's
            // length. With a hit list of length 4 and a stored position of 5, this returns entry 1
            // and stores 2.
            int ret = data.BarrierCollections[index].hitList[gateListPos.Value % data.BarrierCollections[index].hitList.Length];
            
            gateListPos.Value = (gateListPos.Value + 1) % data.BarrierCollections[index].hitList.Length;

            return ret;
        }

        public System.Collections.Generic.List<int> ProgressFixedHitList(WorldData data, int index)
        {
            if (fixedHitList.Value == -1)
            {
                // Chosen once and stored, so the same fixed list keeps being used until the
                // setting is changed.
                fixedHitList.Value = Random.Range(0, data.BarrierCollections[index].fixedHitLists.innerList.Count);
            }

            // The position wraps by the length of the collection's hitList, the same as in
            // ProgressHitList.
            IntListWrapper ret = data.BarrierCollections[index].fixedHitLists.innerList[fixedHitList.Value].innerList[fixedHitListPos.Value % data.BarrierCollections[index].hitList.Length];
            
            fixedHitListPos.Value = (fixedHitListPos.Value + 1) % data.BarrierCollections[index].hitList.Length;

            return ret.innerList;
        }

        public int TotalCollactableCount()
        {
            int count = 0;

            foreach (var collectableSetting in Collectables)
            {
                // Sums the stored amounts; IncreaseAmount caps claimed entries at their goal.
                count += collectableSetting.Amount;
            }

            return count;
        }

        public int ClaimedCollectableCount()
        {
            int count = 0;

            foreach (var collectableSetting in Collectables)
            {
                if (collectableSetting.Claimed)
                {
                    count++;
                }
            }

            return count;
        }

        public CollectableSetting GetFirstUnclaimedCollectable()
        {
            foreach (var collectableSetting in Collectables)
            {
                if (!collectableSetting.Claimed)
                {
                    return collectableSetting;
                }
            }

            // Returns null when the list is empty or every collectable is claimed.
            return null;
        }

        public bool GateClaimable(WorldData data, uint index)
        {
            switch (index)
            {
                case 0:
                    // All is true for an empty requirement list, so such a gate is claimable until
                    // its flag is set; an index above 2 returns false.
                    return
                        data.CollectablesForFirstGate.All(i => Collectables[i].Claimed) && !GateClaimed;
                case 1:
                    return
                        data.CollectablesForSecondGate.All(i => Collectables[i].Claimed) &&
                        !SecondGateClaimed;
                case 2:
                    return
                        data.CollectablesForNextWorld.All(i => Collectables[i].Claimed) &&
                        !NextWorldClaimed;
            }

            return false;
        }

        public void IncreaseCollectableAmount(int collectableIndex, WorldData data)
        {
            // The collectable's count from WorldData is its claim goal.
            Collectables[collectableIndex].IncreaseAmount(data.GetCollectibleData(collectableIndex).count);
        }
    }

    public class CollectableSetting : IndexedSetting
    {
        private readonly Setting<int> amount = new Setting<int>("amount", 0);
        private readonly Setting<bool> claimed = new Setting<bool>("claimed", false);

        public CollectableSetting()
        {
            AddSetting(amount);
            AddSetting(claimed);
        }

        public int Amount
        {
            get { return amount.Value; }
            set { amount.Value = value; }
        }

        public bool Claimed
        {
            get { return claimed.Value; }
            set { claimed.Value = value; }
        }

        /// <summary>
        /// Adds one, marks Claimed once the goal is reached, then pins the amount at the goal. With
        /// a goal of 3 the amounts go 1, 2, 3, and a fourth call goes to 4 and back to 3. Claimed
        /// is never cleared here.
        /// </summary>
        public void IncreaseAmount(int claimGoal)
        {
            amount.Value++;
            Claimed |= amount.Value >= claimGoal;
            if (Claimed)
            {
                amount.Value = claimGoal;
            }
        }
    }
}
