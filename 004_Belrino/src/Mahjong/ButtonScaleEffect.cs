/*
 * Gives a button press feedback by scaling a separate transform. Pressing shrinks it to
 * scaleFactor times its base scale over 0.1 s. Releasing springs it back to the base scale over
 * 1.2 s with an elastic ease. Dragging a held pointer out acts as a release, and dragging it back
 * in acts as a press. Each new animation first stops running coroutines so two tweens never fight
 * over the scale, and disabling restores the base scale at once.
 */
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class ButtonScaleEffect : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler, IPointerEnterHandler
	{
		[FormerlySerializedAs("effectImage")] [SerializeField]
		private Transform effectTransform; // Transform effecting the scale. No world object.

		/// <summary>
		/// Captured in Awake; every release animates back to this value.
		/// </summary>
		private Vector3 baseScale;

		private Selectable selectable; 

		/// <summary>
		/// When set, animations scale this transform instead, though the target sizes still come
		/// from effectTransform's base scale; setting it stops any running animation.
		/// </summary>
		private Transform overrideTrans;
		
		[SerializeField]
		private float scaleFactor = 0.9f;
		/// <summary>
		/// Unlike scaleFactor these aren't serialized, so only code changes them.
		/// </summary>
		private float bounceBackDuration = 1.2f; // duration after releasing the button
		private float bounceBackAmplitude = 1.9f;
		private float bounceBackPeriod = 0.2f;

		public Transform OverrideTarget {
			get { return overrideTrans; }
			set
			{
				overrideTrans = value;
				StopAllCoroutines();
			}
		}

		protected void Awake()
		{
			Assert.IsTrue(effectTransform != null, "effectTransform != null");
			Assert.IsTrue(effectTransform != transform, "Scale effect cannot be applied to button transform. Select child or sibling (NOT parent)");
			selectable = GetComponent<Selectable>();
			Assert.IsTrue(selectable != null, "selectable != null");
			baseScale = effectTransform.localScale;
			// Amplitude is divided by scaleFactor squared; with the defaults, 1.9 / 0.81 ≈ 2.35.
			bounceBackAmplitude /= scaleFactor * scaleFactor;
		}

		void OnDisable()
		{
			StopAllCoroutines();
			effectTransform.localScale = baseScale;
		}

		#region IPointerDownHandler
		public void OnPointerDown(PointerEventData eventData)
		{
			// Presses are ignored while the Selectable isn't interactable or ButtonBlockManager
			// blocks buttons.
			if (!selectable.interactable || ButtonBlockManager.ButtonsBlocked) {
				return;
			}

			StopAllCoroutines();
			CommandQueue queue = new CommandQueue();
			queue.Enqueue(Commands.ScaleTo(OverrideTarget != null ? OverrideTarget : effectTransform, baseScale * scaleFactor, 0.1f, Ease.OutSin()));

			StartCoroutine(queue.WaitTillFinished(true));
		}
		#endregion

		#region IPointerUpHandler
		public void OnPointerUp(PointerEventData eventData)
		{
			// Only the object that received the press springs back; release isn't gated on
			// interactable, so a started shrink always recovers.
			if (eventData.pointerPress != gameObject) {
				return;
			}

			StopAllCoroutines();
			CommandQueue queue = new CommandQueue();
			queue.Enqueue(Commands.ScaleTo(OverrideTarget != null ? OverrideTarget : effectTransform, baseScale, bounceBackDuration, Ease.OutEase(Ease.Elastic(bounceBackAmplitude, bounceBackPeriod))));

			StartCoroutine(queue.WaitTillFinished(true));
		}
		#endregion

		#region IPointerEnterHandler
		public void OnPointerEnter(PointerEventData eventData)
		{
			// Re-entering while the same press is held shrinks the button again.
			if (eventData.pointerPress == gameObject) {
				OnPointerDown(eventData);
			}
		}
		#endregion

		#region IPointerExitHandler
		public void OnPointerExit(PointerEventData eventData)
		{
			if (eventData.pointerPress == gameObject) {
				OnPointerUp(eventData);
			}
		}
		#endregion
	}
}
