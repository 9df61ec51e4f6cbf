/*
 * Applies a camera image effect that optionally downsamples and blurs the rendered frame, then
 * tints it with a colour overlay in a final shader pass. OnEnable calls CheckResources, which
 * builds the material from blurShader and turns the component off if the effect is unsupported.
 * OnRenderImage reads the serialized settings every frame and swaps between temporary render
 * textures for each blur iteration before the overlay blit. OnDisable destroys the material
 * through the EffectMaterial setter.
 */
using System;
using UnityEngine;
using UnityStandardAssets.ImageEffects;

    [ExecuteInEditMode]
    [RequireComponent(typeof (Camera))]
    public class CustomBlurOverlay : PostEffectsBase
	{
		public enum BlurType
		{
			StandardGauss = 0,
			SgxGauss = 1,
		}

        	[RangeAttribute(0.0f, 2.0f)]
		[SerializeField]
		private int downsample;
		[SerializeField]
		private Shader blurShader;
		private Material effectMaterial;


		[Range(0.0f, 10.0f)]
		[SerializeField]
		private float blurSize = 3.0f;
		[Range(0, 4)]
		[SerializeField]
		private int blurIterations = 1;
		[SerializeField]
		private BlurType blurType = BlurType.SgxGauss;

		[Range(0.0f, 1.0f)]
		[SerializeField]
		private float overlayStrength = 1f;
		[SerializeField]
		private Color overlayColor = new Color(0,0,0,0.8f);


		public float BlurSize{
			get{ return blurSize; }
			set{ blurSize = value; }
		}

		public int BlurIterations{
			get{ return blurIterations; }
			set{ blurIterations = value; }
		}

		public float OverlayStrength{
			get{ return overlayStrength; }
			set{ overlayStrength = value; }
		}
		/// <summary>
		/// Changes only the alpha of overlayColor, leaving its RGB as serialized.
		/// </summary>
		public float OverlayAlpha{
			get{ return overlayColor.a; }
			set{ overlayColor.a = value; }
		}

		public Shader BlurShader{
			get{ return blurShader; }
			set{ blurShader = value; }
		}

		private Material EffectMaterial
		{
			get
			{
				return effectMaterial;
			}
			set
			{
                // Destroys the previous material before replacing it, so assigning null in
                // OnDisable frees it.
                if (effectMaterial)
					DestroyImmediate (effectMaterial);

				effectMaterial = value;
			}
		}

		bool HasBlur{
			get{
				return BlurIterations > 0;
			}
		}

		public override bool CheckResources ()
		{
			CheckSupport (false);

			effectMaterial = CheckShaderAndCreateMaterial (blurShader, effectMaterial);

			if (!isSupported)
					ReportAutoDisable ();
			return isSupported;
		}

		void OnEnable ()
		{
			// If CheckResources fails, this leaves the component disabled.
			enabled &= CheckResources ();
		}

		void OnDisable ()
		{
			EffectMaterial = null;

		}

        
        public override void OnRenderImage (RenderTexture source,RenderTexture destination)
		{

			// Equals 1/2^downsample and scales the blur offsets, e.g. downsample 1 gives 0.5, so
			// blurSize 3 becomes 1.5.
			float widthMod = 1.00f / (1.0f * (1 << downsample));

			effectMaterial.SetVector ("_Parameter", new Vector4 (blurSize * widthMod, -blurSize * widthMod, 0.0f, 0.0f));

			source.filterMode = FilterMode.Bilinear;

			int rtW = source.width >> downsample;
			int rtH = source.height >> downsample;


			RenderTexture rt;
			if (HasBlur) {

				// downsample
				rt = RenderTexture.GetTemporary (rtW, rtH, 0, source.format);
				rt.filterMode = FilterMode.Bilinear;
				Graphics.Blit (source, rt, effectMaterial, 0);


				// Selects shader passes 1 and 2 for StandardGauss or 3 and 4 for SgxGauss.
				var passOffs = (blurType == BlurType.StandardGauss) ? 0 : 2;
				
				
				for(int k = 0; k < blurIterations; k++) {

					// Each iteration widens the offset by k: with blurSize 3 and widthMod 1,
					// iteration 0 uses 3 and iteration 1 uses 4.
					var modStr = k*1.00f;
					effectMaterial.SetVector ("_Parameter", new Vector4 (blurSize * widthMod + modStr, -blurSize * widthMod -modStr, 0.0f, 0.0f));

				// pass1
				RenderTexture rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
					rt2.filterMode = FilterMode.Bilinear;
				Graphics.Blit(rt, rt2, effectMaterial, 1 + passOffs);
				RenderTexture.ReleaseTemporary(rt);
				// rt always holds the latest result; the texture it replaces is released first.
				rt = rt2;

				// pass2
				rt2 = RenderTexture.GetTemporary(rtW, rtH, 0, source.format);
					rt2.filterMode = FilterMode.Bilinear;
				Graphics.Blit(rt, rt2, effectMaterial, 2 + passOffs);
				RenderTexture.ReleaseTemporary(rt);
				rt = rt2;

				}
			} else {
				// With zero iterations the source is blitted directly, which is why the release at
				// the end is skipped.
				rt = source;
			}

			effectMaterial.color = overlayColor;
			effectMaterial.SetFloat ("_OverlayStrength", overlayStrength);


			// Pass 5 applies the overlay colour and strength set just above.
			Graphics.Blit (rt, destination, effectMaterial, 5);


			if(HasBlur)
				RenderTexture.ReleaseTemporary(rt);
		}
	}
