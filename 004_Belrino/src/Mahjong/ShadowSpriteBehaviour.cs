using System;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Shadow that follows a reference object: stretches with its height, follows its x, and fades
	/// as it rises or turns transparent.
	/// </summary>
	[RequireComponent(typeof(SpriteRenderer))]
	public class ShadowSpriteBehaviour : MonoBehaviour
	{
		#region SerializedVariables
		#pragma warning disable 0649
		[SerializeField]
		private GameObject referenceGO;
		#pragma warning restore 0649
		[SerializeField]
		private float alphaReducePerUnit = 0.5f;
		#endregion

		#region Private Variables
		private Renderer referenceMeshRenderer;
		private SpriteRenderer spriteRenderer;

		private float referenceBoundY;
		private float referenceLocalPositionZ;
		private float defaultLocalScaleY;
		private float defaultColorAlpha;

		private Vector3 localScale;
		private Color color;
		private MaterialPropertyBlock materialProperties;
		#endregion

		static UIContextManager UIContext
		{
			get { return DataFramework.Instance.UiContextManager; }
		}

		#region MonoBehaviour Methods
		private void Start()
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
			Assert.IsTrue(referenceGO != null, "referenceGO != null");

			referenceMeshRenderer = referenceGO.GetComponent<Renderer>();
			Assert.IsTrue(referenceMeshRenderer != null, "referenceMeshRenderer != null");

			// Heights and z recorded at start act as the baseline for scale and alpha in
			// LateUpdate.
			referenceBoundY = referenceMeshRenderer.bounds.size.y;
			referenceLocalPositionZ = referenceGO.transform.localPosition.z;
			localScale = transform.localScale;
			defaultLocalScaleY = localScale.y;
			materialProperties = new MaterialPropertyBlock();
			color = spriteRenderer.color;
			defaultColorAlpha = color.a;

			UIContext.WorldAssetsChanged += ThemeChanged;
			ThemeChanged(this, EventArgs.Empty);
		}

		private void OnDestroy()
		{
			if (!DataFramework.IsNull)
			{
				UIContext.WorldAssetsChanged -= ThemeChanged;
			}
		}

		private void ThemeChanged(object sender, EventArgs e)
		{
			// The base alpha is the renderer's colour taken in Start; LateUpdate fades the colour
			// field, so a theme change shows the shadow at its base alpha again.
			color.a = defaultColorAlpha;
			GetComponent<SpriteRenderer>().color = color;
		}

		private void LateUpdate()
		{
			//adjust position and scale relative to the reference object
			localScale.y = defaultLocalScaleY * referenceMeshRenderer.bounds.size.y / referenceBoundY;
			transform.localScale = localScale;
			transform.SetLocalX(referenceMeshRenderer.transform.localPosition.x);

			//adjust alpha relative to the reference's local z position / height
			color.a = defaultColorAlpha - alphaReducePerUnit * (referenceLocalPositionZ - referenceGO.transform.localPosition.z);

			//adjust alpha relative to the references' alpha
			color.a *= GetReferenceAlpha();

			// Clamped so the moved or faded reference never gives a negative alpha.
			color.a = Mathf.Max(0, color.a);
			spriteRenderer.color = color;
		}

		private float GetReferenceAlpha()
		{
			// Reads the reference's per-renderer colour; the alpha is 0 unless that block sets
			// _Color.
			referenceMeshRenderer.GetPropertyBlock(materialProperties);
			return materialProperties.GetVector("_Color").w;
		}
		#endregion
	}
}
