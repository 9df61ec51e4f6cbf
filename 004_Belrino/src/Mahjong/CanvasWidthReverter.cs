/*
 * One frame after Start, if CanvasScalerInitializer.ScaleFactor is below 1, this object is
 * rescaled. The x scale becomes (1 + shortfall) × MagicHeightFactor, and the y scale becomes
 * MagicHeightFactor unless keepY is set; e.g. a factor of 0.8 gives x = 1.2 × MagicHeightFactor.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class CanvasWidthReverter : MonoBehaviour
	{
		[SerializeField]
		private Canvas canvas;

		[SerializeField]
		private bool keepY;

		protected IEnumerator Start()
		{
			yield return null;
			float dif = 1f - CanvasScalerInitializer.ScaleFactor;
			if (dif > 0)
				transform.localScale = new Vector3((1+dif)*CanvasScalerInitializer.MagicHeightFactor, keepY?1: CanvasScalerInitializer.MagicHeightFactor, transform.localScale.z);
		}
	}
}
