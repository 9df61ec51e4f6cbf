/*
 * Popup that plays a stamp animation on a copy of a city sign. UpdatePopup stores the data and
 * activates the animator, OnEnable spawns the sign at the top centre, the moved-in callback runs
 * the sign's stamp and then triggers GoOut, and the moved-out callback destroys the sign and
 * closes the popup.
 */
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class StampEffect : PopupBase
	{
		[SerializeField]
		private StampEffectAnimation effect;
		[SerializeField]
		private Animator effectAnimator;

		private StampEffectData data;

		private CitySign sign;

		private void Awake()
		{
			effect.InjectActions(OnSignMovedIn, OnSignMovedOut);
		}


		protected override void UpdatePopup(PopupDataBase newData)
		{
			Assert.IsTrue(newData is StampEffectData, "newData is StampEffectData");
			data = (StampEffectData)newData;
			OnClose = data.onClose;
			effectAnimator.gameObject.SetActive(true);
		}

		private void OnEnable()
		{
			// Reads data, so UpdatePopup must have run before the popup is enabled.
			sign = Instantiate(data.signPrefab, effect.transform);
			sign.Data = data.signPrefab.Data;
			sign.SetActiveAnimationMode(data.landmarkIndex);

			var rect = sign.transform as RectTransform;
			rect.anchorMin = new Vector2(0.5f, 1f);
			rect.anchorMax = new Vector2(0.5f, 1f);
			rect.pivot = new Vector2(0.5f, 1f);
			rect.anchoredPosition = new Vector2(0, 0);
		}

		private void OnSignMovedIn()
		{
			sign.StampAnimation(() => effectAnimator.SetTrigger("GoOut"), data.landmarkIndex);
		}

		private void OnSignMovedOut()
		{
			Destroy(sign.gameObject);
			effectAnimator.gameObject.SetActive(false);
			ClosePU(false);
		}
	}
}
