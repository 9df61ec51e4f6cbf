/*
 * Shows one reward's icon and amount; setting Amount to zero hides the container, any other value
 * shows it, and setting Icon sizes the image to the sprite's rectangle.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class RewardCollectionItem : MonoBehaviour
	{
		[SerializeField]
		private TMP_Text amountText;
		[SerializeField]
		private Image icon;
		[SerializeField]
		private GameObject container;

		private int amount;

		public GameObject Container { get { return container; } }

		public int Amount
		{
			get
			{
				return amount;
			}

			set
			{
				if (!container.activeSelf)
				{
					container.SetActive(true);
				}

				// The container is first shown for every value, so only zero ends hidden,
				// negatives included.
				if (value == 0)
				{
					container.SetActive(false);
				}
				amount = value;
				amountText.text = value.ToString();
			}
		}

		public Sprite Icon
		{
			get
			{
				return icon.sprite;
			}
			set
			{
				icon.sprite = value;
				amountText.text = value.ToString();
				(icon.transform as RectTransform).sizeDelta = value.rect.size;
			}
		}

		/// <summary>
		/// World-space position of the icon.
		/// </summary>
		public Vector3 TargetPos { get { return icon.transform.position; } }

		private void Awake()
		{
			Assert.IsTrue(icon != null, "icon != null");
			Assert.IsTrue(container != null, "container != null");
			Assert.IsTrue(amountText != null, "amountText != null");
		}
	}
}
