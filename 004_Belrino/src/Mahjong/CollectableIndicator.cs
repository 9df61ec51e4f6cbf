/*
 * A single souvenir icon in a row of indicators. UpdateIndicator shows the souvenir's collected
 * sprite and tilts the claimed marker by a random angle between -4.2 and 4.2 degrees around z. The
 * owning row sets the claimed marker's visibility and places the item through RectTransform.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class CollectableIndicator : MonoBehaviour
	{
		[SerializeField]
		private RectTransform rectTransform;
		[SerializeField]
		private Image icon;
		[SerializeField]
		private GameObject claimedObject;

		public RectTransform RectTransform {
			get { return rectTransform; }
		}

		public GameObject ClaimedObject {
			get { return claimedObject; }
		}

		public void UpdateIndicator(SouvenirAssets souvenirAsset)
		{
			// A null asset fails this assertion before its sprite is read.
			Assert.IsTrue(souvenirAsset != null, "sprite != null");
			icon.sprite = souvenirAsset.collectedAsset;

			ClaimedObject.transform.localRotation = Quaternion.Euler(new Vector3 {z = UnityEngine.Random.Range(-4.2f, 4.2f)});
		}

		protected void Awake()
		{
			Assert.IsTrue(rectTransform != null, "rectTransform != null");
			Assert.IsTrue(icon != null, "icon != null");
			Assert.IsTrue(claimedObject != null, "claimedObject != null");
		}
	}
}
