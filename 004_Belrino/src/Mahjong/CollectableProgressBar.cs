/*
 * Draws a segmented fill bar with goal slots. Init stores goal and collected, turns off every
 * separator and glow, enables goal − 1 separators at the slot edges, and sets the fill fraction.
 * Increase adds one collected, refreshes the fill, and lights the next glow over the newly filled
 * slot. Slot width is the filling image's width divided by goal, so Init must run before Increase.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class CollectableProgressBar : MonoBehaviour
	{
		/// <summary>
		/// Each glow is drawn this much wider than a slot.
		/// </summary>
		private static readonly float GlowOffset = 8f;

		[SerializeField]
		private Image[] seperators;
		[SerializeField]
		private Image[] glows;
		[SerializeField]
		private Image filling;

		private int collected;
		private int goal;
		/// <summary>
		/// Counts glows lit since the last Init; glow positions come from collected, not from this
		/// count.
		/// </summary>
		private int glowIndex;

		private float Width {
			get { return ((RectTransform)filling.transform).sizeDelta.x; }
		}

		private float SeperatorWidth {
			get { return seperators[0].rectTransform.sizeDelta.x; }
		}

		private float SlotWidth {
			get { return Width/goal; }
		}

		#region public
		public void Init(int goal, int collected)
		{
			glowIndex = 0;
			this.collected = collected;
			this.goal = goal;

			// A goal of 1 needs no separators; the assertion requires goal − 1 to stay below the
			// separator count.
			int seperatorsNeeded = goal - 1;
			Array.ForEach(seperators, s => s.enabled = false);
			Array.ForEach(glows, s => s.enabled = false);
			Assert.IsTrue(seperatorsNeeded < seperators.Length, "seperatorsNeeded < seperators.Length");
			for (int i = 0; i < seperatorsNeeded; i++) {
				Image seperator = seperators[i];
				seperator.enabled = true;
				// With width 300, goal 3 and separator width 4, slots are 100 wide, and the two
				// separators sit at x = 102 and x = 202.
				seperator.rectTransform.anchoredPosition = new Vector2(SeperatorWidth - 1f + (i + 1)*SlotWidth - 1f, seperator.rectTransform.anchoredPosition.y);
			}
			filling.fillAmount = (float)collected/goal;
		}

		public void Increase()
		{
			Assert.IsTrue(glowIndex < glows.Length, "glowIndex < glows.Length");

			// update fill
			collected = Math.Min(goal, collected + 1);
			filling.fillAmount = (float)collected/goal;

			Image glow = glows[glowIndex];
			int firstOrLastOffset = 0;
			// The glow at index 0 or at goal − 1 is shifted 2 units left.
			if (glowIndex == 0 || glowIndex == goal - 1) {
				firstOrLastOffset = -2;
			}
			glowIndex++;
			glow.rectTransform.sizeDelta = new Vector2(SlotWidth+GlowOffset, glow.rectTransform.sizeDelta.y);
			// Placed over slot collected − 1; with the earlier example and collected 2, x = 102
			// plus the offset.
			glow.rectTransform.anchoredPosition = new Vector2(firstOrLastOffset + SeperatorWidth - 1f + (collected-1)*SlotWidth - 1f, glow.rectTransform.anchoredPosition.y);
			glow.enabled = true;
		}
		#endregion
	}
}
