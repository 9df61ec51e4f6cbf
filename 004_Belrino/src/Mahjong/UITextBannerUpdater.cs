/*
 * Gives a text banner fixed depth, outline and curve settings: SetExtendedFixedValues fills the
 * inherited Depth and Outline effects and bends the text with a shared arch-shaped curve from the
 * required CurveEffect.
 */
namespace Belrino.Mahjong
{
	using Common.UI;
	using UnityEngine;
	using UnityEngine.Assertions;
	using UnityEngine.UI;

	[RequireComponent (typeof (CurveEffect))]
	public class UITextBannerUpdater : UITextUpdater
	{
		#region Curve hardcoded keyframes

		/// <summary>
		/// The curve rises from 0 to 0.32 by 0.12, stays at 0.32 until 0.88, then falls back to 0
		/// at 1; its steep end tangents make an arch.
		/// </summary>
		private static readonly Keyframe[] keyframes = new Keyframe[]
		{
			new Keyframe (0.0f, 0f, 0f, 2f),
			new Keyframe (0.12f, 0.32f, 0.55f, 0.55f),
			new Keyframe (0.88f, 0.32f, -0.55f, -0.55f),
			new Keyframe (1f, 0f, -2f, 0f)
		};

		private static readonly AnimationCurve animationCurve = new AnimationCurve (keyframes);

		#endregion

		#region Curve caching and accessing

		private CurveEffect curve;

		/// <summary>
		/// Looks up the component once and caches it; RequireComponent keeps it present on the
		/// object.
		/// </summary>
		private CurveEffect Curve
		{
			get
			{
				if (this.curve == null)
				{
					this.curve = GetComponent<CurveEffect> ();
				}

				return this.curve;
			}
		}

		#endregion

		#region Overrides

		protected override void SetExtendedFixedValues ()
		{
			this.Depth.DepthPerspectiveStrength = new Vector2 (13, 0);
			this.Depth.Iterations = 2;

			this.Outline.effectDistance = new Vector2 (3, 3);
			this.Outline.OnlyInitialCharactersGenerateDepth = false;

			this.Curve.curveMode = CurveEffect.CurveMode.FullRect;
			this.Curve.strength = 30;
			this.Curve.curve = animationCurve;
		}

		#endregion
	}
}
