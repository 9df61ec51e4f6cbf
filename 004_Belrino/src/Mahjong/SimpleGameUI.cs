/*
 * Minimal game HUD that shows the score and a combo multiplier with a draining fill graphic.
 * UpdateComboCounter sets the fill and the countdown, and Update drains the fill each frame. When
 * the countdown expires, the combo is reset to multiplier 1 with an empty fill. ResetGameUI clears
 * both the combo and the score.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Assertions;
using System;

namespace Belrino.Mahjong
{
    public class SimpleGameUI : MonoBehaviour, IGameUI
    {
        [SerializeField]
        private Image comboGraphic;

        [SerializeField]
        private Text comboText;

        [SerializeField]
        private Text scoreText;

        private float comboCounterMaximum;
        private float comboCounterDuration;

        private int score;

        public void UpdateGoalValue(GoalDefinitions type, string value)
        {
            throw new NotImplementedException();
        }

        public void SetActiveGoal(GoalDefinitions type, bool active)
        {
            throw new NotImplementedException();
        }

        #region IGameUI

        /// <summary>
        /// The setter also writes the value to the score text, so every score change goes through
        /// this property.
        /// </summary>
        private int Score
        {
            get
            {
                return this.score;
            }
            set
            {
                this.score = value;
                scoreText.text = value.ToString();
            }
        }

        public void IncreaseScore(int amount)
        {
            Score += amount;
        }

        public void UpdateComboCounter(ComboCounterResult result)
        {
            Assert.IsTrue(result != null, "result != null");

            // Works out the full combo length from the remaining part. For example, a Duration of
            // 2 at 0.5 remaining gives a maximum of 4, so the fill drains from 0.5 to 0 over 2
            // seconds. A zero percentage skips the division and stops the countdown.
            if (result.RemainingPercentage > 0)
            {
                this.comboCounterMaximum = result.Duration / result.RemainingPercentage;
                this.comboCounterDuration = result.Duration;
            }
            else
            {
                this.comboCounterMaximum = 0;
                this.comboCounterDuration = 0;
            }

            this.comboGraphic.fillAmount = result.RemainingPercentage;
            this.comboText.text = result.Multiplier.ToString();
        }

        public void ResetComboCounter()
        {
            // A zero duration means Update does no draining after the reset.
            this.UpdateComboCounter(new ComboCounterResult { Duration = 0, RemainingPercentage = 0, Multiplier = 1 });
        }

        public void ResetGameUI(LevelData level)
        {
            this.ResetComboCounter();
            this.Score = 0;
        }
        #endregion

        void Update()
        {
            if (this.comboCounterDuration > 0f)
            {
                // Counts down in seconds. When the time reaches zero, the combo resets instead of
                // computing a fill, which also avoids a negative fill.
                this.comboCounterDuration -= Time.deltaTime;

                if (this.comboCounterDuration <= 0f)
                {
                    this.ResetComboCounter();
                }
                else
                {
                    this.comboGraphic.fillAmount = this.comboCounterDuration / this.comboCounterMaximum;
                }
            }
        }

        void Awake()
        {
            Assert.IsTrue(this.comboGraphic != null, "comboGraphic != null");
            Assert.IsTrue(this.comboText != null, "comboText != null");
            Assert.IsTrue(this.scoreText != null, "scoreText != null");
        }
    }
}
