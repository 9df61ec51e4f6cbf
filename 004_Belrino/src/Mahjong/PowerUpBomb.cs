/*
 * Implements the bomb power-up on top of PowerUpBase. Purchases and continue uses are tracked in
 * static counters that every PowerUpBomb instance shares. GetProduct looks up the product id for
 * the current BoughtCount in the power-up bar config, then resolves it through the protected
 * overload.
 */
using System;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class PowerUpBomb : PowerUpBase
    {
        /// <summary>
        /// Public and static, so it is shared by all instances and any code can change it directly.
        /// ContinueUseCount reads and writes this same value.
        /// </summary>
        public static int ContinuesUsed;

        /// <summary>
        /// Static, so the count is kept across instances until Reset sets it back to 0. For
        /// example, after two purchases GetProduct asks the config for the product tied to count 2.
        /// </summary>
        static int boughtCount;

        public override int ContinueUseCount
        {
            get { return ContinuesUsed; }
            set { ContinuesUsed = value; }
        }

        public override SpecialType Type
        {
            get { return SpecialType.Bomb; }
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
        /// Goes through the BoughtCount setter rather than the field, so UpdatePrice runs after the
        /// count returns to 0.
        /// </summary>
        public override void Reset()
        {
            BoughtCount = 0;
            StopAllCoroutines();
            SetActivated(false);
        }

        /// <summary>
        /// Adds 1 to the absolute index of the FTUE position; for example, an absolute index of 4
        /// returns 5.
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
            return GetProduct(GameConfig.UI.powerUpBar.powerUps.bomb.GetProduct(BoughtCount));
        }

        /// <summary>
        /// Only true has an effect here: it stops the wobble. Passing false does nothing.
        /// </summary>
        void SetActivated(bool active)
        {
            if (active)
            {
                StopWobble();
            }
        }

        /// <summary>
        /// The Assert calls are compiled only when UNITY_ASSERTIONS is defined. In other builds,
        /// the looked-up product is returned without either check.
        /// </summary>
        protected override GameConfiguration.Product GetProduct(string productId)
        {
            GameConfiguration.Product product = GameConfig.GameConfiguration.GetProductById(productId);
            Assert.IsTrue(product != null, "product != null");
            Assert.IsTrue(product.goods.powerUpBomb.count > 0, "product.goods.powerUpBomb.count > 0");
            return product;
        }
    }
}
