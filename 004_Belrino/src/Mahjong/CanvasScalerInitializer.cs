/*
 * Sets up a CanvasScaler once at start from the screen aspect, and publishes ScaleFactor, the
 * screen aspect divided by the reference aspect, as a static value for other code.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class CanvasScalerInitializer : MonoBehaviour
	{
		/// <summary>
		/// Stays 0 until some instance's Start has run.
		/// </summary>
		public static float ScaleFactor { get; private set; }
		public const float Offset = 22f;
		public static readonly float MagicHeightFactor = 1.0345103f;

		[SerializeField]
		CanvasScaler scaler;

		void Awake()
		{
			Assert.IsTrue(scaler != null, "scaler != null");
		}

		void Start()
		{
			float referenceRatio = scaler.referenceResolution.x / scaler.referenceResolution.y;
			float ratio = (float)Screen.width / Screen.height;

			// Screens narrower than the reference match width (0), others match height (1).
			// Example: a 1080x1920 reference (0.5625) on a 1440x1920 screen (0.75) matches height,
			// and ScaleFactor is about 1.33.
			scaler.matchWidthOrHeight = ratio < referenceRatio ? 0 : 1;
			ScaleFactor = ratio / referenceRatio;
		}
	}
}
