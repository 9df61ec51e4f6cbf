/*
 * Settings handed to a level: seeds, a debug-start flag, boosts and a butterfly count; any count
 * above zero makes it a butterfly level.
 */
namespace Belrino.Mahjong
{
    using CommandLibrary;
    using UnityEngine;
    using UnityEngine.Assertions;

    public class LevelContext
    {
        public Seed butterflySeed;
        public Seed testSeed;
        public bool debugMenuStart;
        public int butterflyCount;
        public BoostTypes boosts;

        public bool IsButterlyLevel
        {
            get
            {
                return this.butterflyCount > 0;
            }
        }
    }
}
