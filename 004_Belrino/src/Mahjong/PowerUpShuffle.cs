/*
 * Implements the shuffle power-up on top of PowerUpBase, with a shared static purchase count that
 * drives which product GetProduct picks from the shuffle entry of the power-up bar config. The
 * static Init and the instance Reset both zero the count. Only Reset goes through the BoughtCount
 * setter, so only Reset triggers UpdatePrice.
 */
using System;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class PowerUpShuffle : PowerUpBase
    {
        public static int ContinuesUsed;

        /// <summary>
        /// Shared across all instances and reachable from subclasses because it is protected
        /// static.
        /// </summary>
        protected static int boughtCount;

        public override int ContinueUseCount
        {
            get { return ContinuesUsed; }
            set { ContinuesUsed = value; }
        }

        public override int BoughtCount
        {
            get { return boughtCount; }
            set
            {
                boughtCount = value;
                UpdatePrice();
            }
        }

        /// <summary>
        /// Writes the field directly rather than through BoughtCount, so UpdatePrice is not called
        /// and no instance is needed. A price already shown keeps its old value until the count is
        /// next set through the property.
        /// </summary>
        public static void Init()
        {
            boughtCount = 0;
        }

        public override SpecialType Type
        {
            get { return SpecialType.Shuffle; }
        }

        /// <summary>
        /// Setting through the property here refreshes the price, unlike the static Init above.
        /// </summary>
        public override void Reset()
        {
            BoughtCount = 0;
            StopAllCoroutines();
            SetActivated(false);
        }

        /// <summary>
        /// Uses the same PowerUpFTUEIndex as bomb and hint, plus 1; for example, an absolute index
        /// of 9 returns 10.
        /// </summary>
        public override int GetIntroductionLevel()
        {
            WorldLevelIndex firstSeenIndex = FTUEManager.Instance.PowerUpFTUEIndex;
            return GameConfig.Worlds.GetAbsoluteLevelIndex(firstSeenIndex) + 1;
        }

        public override void UsePowerUp()
        {
            SetActivated(true);
        }

        public override GameConfiguration.Product GetProduct()
        {
            return GetProduct(GameConfig.UI.powerUpBar.powerUps.shuffle.GetProduct(BoughtCount));
        }

        /// <summary>
        /// A false argument does nothing; a true argument stops the wobble.
        /// </summary>
        void SetActivated(bool active)
        {
            if (active)
            {
                StopWobble();
            }
        }

        /// <summary>
        /// Asserts only under UNITY_ASSERTIONS. The count checked is goods.powerUpShuffle.count.
        /// </summary>
        protected override GameConfiguration.Product GetProduct(string productId)
        {
            GameConfiguration.Product product = GameConfig.GameConfiguration.GetProductById(productId);
            Assert.IsTrue(product != null, "product != null");
            Assert.IsTrue(product.goods.powerUpShuffle.count > 0, "product.goods.continueShuffle.count > 0");
            return product;
        }
    }
}
