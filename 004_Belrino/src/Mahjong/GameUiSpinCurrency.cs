/*
 * Shows a caller-supplied, already formatted amount string in a TextMeshPro label. Awake asserts
 * that the serialized container and label references are assigned before any update writes the
 * text.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class GameUiSpinCurrency : MonoBehaviour
	{
		[SerializeField]
		private GameObject containerGo;

		[SerializeField]
		private TMP_Text amountText;

		[SerializeField]
		private float yDif;

		void Awake()
		{		
			Assert.IsTrue(containerGo != null, "containerGo != null");
			Assert.IsTrue(amountText != null, "amountText != null");
		}

		public void UpdateAmountText(string amount)
		{
			amountText.text = amount;
		}
	}
}
