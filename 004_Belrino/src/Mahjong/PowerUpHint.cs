/*
 * Implements the hint power-up on top of PowerUpBase, following the same static-counter pattern as
 * the bomb. Setting BoughtCount refreshes the price. GetProduct turns the current purchase count
 * into a product id through the hint entry of the power-up bar config, then requires that the
 * product exists and grants at least one hint.
 */
using System;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class PowerUpHint : PowerUpBase
    {
        public static int ContinuesUsed;

        /// <summary>
        /// Protected and static, so subclasses can reach it and every instance shares one purchase
        /// count.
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

        public override SpecialType Type
        {
            get { return SpecialType.Hint; }
        }

        /// <summary>
        /// Resets the count through the property so UpdatePrice runs, then stops this component's
        /// coroutines.
        /// </summary>
        public override void Reset()
        {
            BoughtCount = 0;
            StopAllCoroutines();
            SetActivated(false);
        }

        public override void UsePowerUp()
        {
            SetActivated(true);
        }

        /// <summary>
        /// Reads PowerUpFTUEIndex, the same index the bomb and shuffle power-ups use, so all three
        /// report the same introduction level.
        /// </summary>
        public override int GetIntroductionLevel()
        {
            WorldLevelIndex firstSeenIndex = FTUEManager.Instance.PowerUpFTUEIndex;
            return GameConfig.Worlds.GetAbsoluteLevelIndex(firstSeenIndex) + 1;
        }

        public override GameConfiguration.Product GetProduct()
        {
            return GetProduct(GameConfig.UI.powerUpBar.powerUps.hint.GetProduct(BoughtCount));
        }

        /// <summary>
        /// Only true has an effect: it stops the wobble. The Reset path passes false, which does
        /// nothing here.
        /// </summary>
        void SetActivated(bool active)
        {
            if (active)
            {
                StopWobble();
            }
        }

        /// <summary>
        /// The check is on goods.powerUpHint.count, so a product id that resolves to a product
        /// granting no hints fails the second assert.
        /// </summary>
        protected override GameConfiguration.Product GetProduct(string productId)
        {
            GameConfiguration.Product product = GameConfig.GameConfiguration.GetProductById(productId);
            Assert.IsTrue(product != null, "product != null");
            Assert.IsTrue(product.goods.powerUpHint.count > 0, "product.goods.powerUpHint.count > 0");
            return product;
        }
    }
}
