/*
 * Exposes the bar's fill as the Image's fillAmount and offers two coroutines that pulse and fade
 * its canvas group. Callers yield on them, as InterfaceTitle does with FadeOut.
 */
#region Using Statements
using System.Collections;
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
#endregion

namespace Belrino.Mahjong
{
	public class LoadingBar : MonoBehaviour
	{
		#region Serialized Variables
		#pragma warning disable 0649
		[SerializeField]
		private Image barImage;
		[SerializeField]
		private CanvasGroup canvasGroup;
		#pragma warning restore 0649
		#endregion

		#region Private Variables
		/// <summary>
		/// Captured in Awake from the canvas group's x scale; FadeIn scales relative to it, while
		/// FadeOut uses fixed scales.
		/// </summary>
		private float startScale;
		#endregion

		#region Properties
		public float FillAmount
		{
			get { return barImage.fillAmount; }
			set { barImage.fillAmount = value; }
		}
		#endregion

		#region MonoBehaviour Methods
		private void Awake()
		{
			Assert.IsTrue(barImage != null, "barImage != null");
			Assert.IsTrue(canvasGroup != null, "canvasGroup != null");

			startScale = canvasGroup.transform.localScale.x;
		}
		#endregion

		#region Coroutines
		/// <summary>
		/// After ten frames, grows to 110% while fading alpha to 1 over 0.1 s, then shrinks back
		/// over 0.1 s. For example, startScale 0.8 goes to 0.88 and back to 0.8.
		/// </summary>
		public IEnumerator FadeIn()
		{
			CommandQueue queue = new CommandQueue();

			queue.Enqueue(Commands.WaitForFrames(10));
			queue.Enqueue(
				Commands.Parallel(
					Commands.ScaleTo(canvasGroup.transform, startScale * 1.1f, 0.1f, Ease.InOutSin()),
					Commands.AlphaTo(canvasGroup, 1, 0.1f, Ease.OutSin())));
			queue.Enqueue(Commands.ScaleTo(canvasGroup.transform, startScale, 0.1f, Ease.InOutSin()));

			yield return queue.WaitTillFinished();
		}

		/// <summary>
		/// Uses absolute scales 1.1 and then 1 rather than startScale, fading alpha to 0 during the
		/// second step.
		/// </summary>
		public IEnumerator FadeOut()
		{
			CommandQueue queue = new CommandQueue();

			queue.Enqueue(Commands.ScaleTo(canvasGroup.transform, 1.1f, 0.1f, Ease.InOutSin()));
			queue.Enqueue(
				Commands.Parallel(
					Commands.ScaleTo(canvasGroup.transform, 1f, 0.1f, Ease.InSin()),
					Commands.AlphaTo(canvasGroup, 0, 0.1f, Ease.InSin())));

			yield return queue.WaitTillFinished();
		}
		#endregion
	}
}
