/*
 * Works out how much of the combo is left and how long it lasts from each ComboCounterResult
 * passed to UpdateComboCounter. It plays a rising or falling sound when the multiplier changes.
 * Update then counts comboDuration down each frame and refills the bar against comboMaximum, until
 * the time runs out and ResetComboCounter brings back x1 and an empty bar.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// The game UI's combo counter: the multiplier and a bar that drains while the combo lasts.
    /// </summary>
    public class ComboCounterView : MonoBehaviour
    {
        [SerializeField]
        private Image comboBar;

        [SerializeField]
        private TMPro.TMP_Text multiplierText;

        /// <summary>
        /// Full combo length in seconds, used as the divisor for the bar's fill; it stays 0 while
        /// no combo runs.
        /// </summary>
        private float comboMaximum;
        /// <summary>
        /// Seconds left in the combo; Update drains only while this is above 0.
        /// </summary>
        private float comboDuration;
        private int multiplier = 1;

        private static AudioController AudioController
        {
            get { return AudioController.Instance; }
        }

        /// <summary>
        /// While set, the bar stops draining.
        /// </summary>
        public bool PauseFallDown { get; set; }

        public void UpdateComboCounter(ComboCounterResult result)
        {
            Assert.IsTrue(result != null, "result != null");

            // Compared with the previous multiplier (1 at start), so an unchanged multiplier plays
            // no sound.
            if (result.Multiplier > multiplier)
            {
                AudioController.PlayAudio(SoundEffectType.ComboCounterIncrease);
            }
            else if (result.Multiplier < multiplier)
            {
                AudioController.PlayAudio(SoundEffectType.ComboCounterFallback);
            }
            multiplier = result.Multiplier;

            // The full combo length is rebuilt from the part left: 1.5 s at 0.5 remaining is 3 s.
            if (result.RemainingPercentage > 0)
            {
                comboMaximum = result.Duration / result.RemainingPercentage;
                comboDuration = result.Duration;
            }
            else
            {
                // No time left would mean dividing by zero, so both values go to 0 and Update
                // stays idle.
                comboMaximum = 0;
                comboDuration = 0;
            }

            comboBar.fillAmount = result.RemainingPercentage;
            multiplierText.text = "x" + result.Multiplier;
        }

        public void ResetComboCounter()
        {
            // The multiplier goes back to 1 without a sound, because this path skips the
            // multiplier comparison.
            multiplier = 1;
            PauseFallDown = false;
            comboMaximum = 0;
            comboDuration = 0;
            comboBar.fillAmount = 0;
            multiplierText.text = "x1";
        }

        /// <summary>
        /// Drops the level's sprites, so the world's assets can be unloaded.
        /// </summary>
        public void ClearAssets()
        {
            GetComponentsInChildren<Image>(true).ToList().ForEach(i => i.sprite = null);
        }

        private void Update()
        {
            if (PauseFallDown || comboDuration <= 0f)
            {
                return;
            }

            comboDuration -= Time.deltaTime;
            if (comboDuration <= 0f)
            {
                ResetComboCounter();
            }
            else
            {
                // With a 3 s maximum and 1.5 s left, 0.5 s later the fill is 1 / 3.
                comboBar.fillAmount = comboDuration / comboMaximum;
            }
        }

        private void Awake()
        {
            Assert.IsTrue(comboBar != null, "comboBar != null");
            Assert.IsTrue(multiplierText != null, "multiplierText != null");
        }
    }
}
