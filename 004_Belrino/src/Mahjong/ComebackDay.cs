/*
 * A single day tile in a comeback reward strip. Init labels the tile "today" or with a 1-based day
 * number, so day 0 reads as day 1. It highlights only today's tile, shows a check instead of the
 * coin for past days, and shows "x" plus the amount only for future days.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class ComebackDay : MonoBehaviour
	{
		public enum CombackCoinState {
			Past,
			Today,
			Future,
		}

		[SerializeField]
		private GameObject selectedGO;
		[SerializeField]
		private Image check;
		[SerializeField]
		private Image coin;
		[SerializeField]
		private TMP_Text dayText;
		[SerializeField]
		private TMP_Text amountText;

		public void Init(int day, CombackCoinState state, int amount)
		{
			dayText.text = state == CombackCoinState.Today ? ScriptLocalization.Get("pu_comeback_today") : string.Format(ScriptLocalization.Get("pu_comeback_day"), day + 1);
			selectedGO.SetActive(state == CombackCoinState.Today);
			// The check and amount text are optional; the coin is toggled only when a check
			// exists.
			if (check != null) {
				check.enabled = state == CombackCoinState.Past;
				coin.enabled = !check.enabled;
			}
			if (amountText != null) {
				amountText.text = state == CombackCoinState.Future ? "x" + amount : string.Empty;
			}
		}
	}
}
