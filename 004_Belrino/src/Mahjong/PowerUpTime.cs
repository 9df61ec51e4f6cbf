/*
 * Implements the time power-up on top of PowerUpBase. It adds a serialized text label that shows
 * the configured power-up duration in whole minutes. Init and InitContinueMode both rebuild that
 * label from goods.powerUpTime.powerUpSeconds. IsUsedInLevel limits the power-up to levels with a
 * positive clear-time limit. UsePowerUp does nothing in this class. The introduction level comes
 * from PowerUpTimeFTUEIndex rather than the index shared by the other power-ups.
 */
using System;
using I2.Loc;
using TMPro;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class PowerUpTime : PowerUpBase
    {
        public static int ContinuesUsed;

        protected static int boughtCount;

        /// <summary>
        /// Must be assigned in the inspector; Init and InitContinueMode write to it without a null
        /// check.
        /// </summary>
        [SerializeField]
        TMP_Text timeText;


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
            get { return SpecialType.Time; }
        }

        /// <summary>
        /// Unlike the other power-ups, Reset makes no activation call here; it only zeroes the
        /// count through the setter (refreshing the price) and stops coroutines.
        /// </summary>
        public override void Reset()
        {
            BoughtCount = 0;
            StopAllCoroutines();
        }

        /// <summary>
        /// base.Init runs first, because the label's visibility reads State, which this line does
        /// not set.
        /// </summary>
        public override void Init(LevelData level)
        {
            base.Init(level);

            // The label is shown only when State has the UsableInLevel flag; other flags set
            // alongside it do not matter.
            timeText.enabled = State.HasFlag(PowerUpState.UsableInLevel);
            // Seconds are divided by 60 and rounded by Mathf.RoundToInt, which rounds halves to
            // the even number. For example, 90 s becomes 1.5 and then 2, 150 s becomes 2.5 and
            // then 2, and 20 s becomes 0. The result is then followed by a space and the localized
            // "minute_short" text.
            timeText.text = Mathf.RoundToInt((float)DataFramework.Instance.GameConfig.GameConfiguration.goods.powerUpTime.powerUpSeconds / 60f) + " " + ScriptLocalization.Get("minute_short");
        }

        /// <summary>
        /// Rebuilds the label text only. The enabled state set in Init is left as it was.
        /// </summary>
        public override void InitContinueMode()
        {
            base.InitContinueMode();

            timeText.text = Mathf.RoundToInt((float)DataFramework.Instance.GameConfig.GameConfiguration.goods.powerUpTime.powerUpSeconds / 60f) + " " + ScriptLocalization.Get("minute_short");
        }

        /// <summary>
        /// Intentionally empty in this class, so calling it changes nothing here.
        /// </summary>
        public override void UsePowerUp()
        {
        }

        /// <summary>
        /// A level counts only when TimedSecondsToClear is above 0. A value of 0 or below excludes
        /// the level.
        /// </summary>
        protected override bool IsUsedInLevel(LevelData level)
        {
            return level.GoalDefinition.TimedSecondsToClear > 0;
        }

        public override GameConfiguration.Product GetProduct()
        {
            return GetProduct(GameConfig.UI.powerUpBar.powerUps.time.GetProduct(BoughtCount));
        }

        /// <summary>
        /// Reads PowerUpTimeFTUEIndex, so this power-up's introduction level can differ from the
        /// one reported by bomb, hint and shuffle.
        /// </summary>
        public override int GetIntroductionLevel()
        {
            WorldLevelIndex firstSeenIndex = FTUEManager.Instance.PowerUpTimeFTUEIndex;
            return GameConfig.Worlds.GetAbsoluteLevelIndex(firstSeenIndex) + 1;
        }

        protected override GameConfiguration.Product GetProduct(string productId)
        {
            GameConfiguration.Product product = GameConfig.GameConfiguration.GetProductById(productId);
            Assert.IsTrue(product != null, "product != null");
            Assert.IsTrue(product.goods.powerUpTime.count > 0, "product.goods.powerUpTime.count > 0");
            return product;
        }
    }
}
