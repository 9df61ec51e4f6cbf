/*
 * Applies a fixed outline-and-depth style to a text object. SetFixedValues sets sizes and depth
 * from isSmall, then the overridable SetExtendedFixedValues runs, then SetColor picks outline and
 * depth colors from fixedColorType. Awake runs the three steps at startup, and OnValidate reruns
 * them in the editor whenever inspector values change. As a result, these presets overwrite manual
 * edits to the BetterOutline and DepthEffect components.
 */
using UnityEngine;
using UnityEngine.UI;

using Belrino.Extension;

namespace Belrino.Mahjong
{
	[RequireComponent (typeof(BetterOutline))]
	[RequireComponent (typeof(DepthEffect))]
	public class UITextUpdater : MonoBehaviour
	{
		/// <summary>
		/// The numbers are explicit and out of order. Unity serializes the enum as its integer, so
		/// changing a value would change what already saved objects select.
		/// </summary>
		public enum FixedColorTypeEnum
		{
			UseThemeColor = 0,
			Custom = 1,
			BlueButtonText = 2,
			PinkButtonText = 3,
			YellowButtonText = 7,
			GreenButtonText = 13,
			BannerPurpleText = 5,
			BannerPinkText = 6,
			BannerBlueText = 12,
			BannerGreenText = 14,
			PeekText = 4,
			PriceText = 8,
			HeartText = 9,
			CurrencyText = 10,
			TextOnLightBackground = 11,
		}

		[SerializeField] private FixedColorTypeEnum fixedColorType;
		/// <summary>
		/// Setting the type alone does not recolor. The change shows on the next SetColor call from
		/// Awake, OnValidate or the FixedColor setter.
		/// </summary>
		public FixedColorTypeEnum FixedColorType
		{
			get{ return fixedColorType; }
			set{ fixedColorType = value; }
		}

		[SerializeField] private Color fixedColor;
		public Color FixedColor
		{
			get{ return fixedColor; }
			set
			{
				fixedColor = value;
				SetColor();
			}
		}

		/// <summary>
		/// Chooses the smaller preset: outline distance 1 and depth (0, -2) instead of 2 and (0,
		/// -6).
		/// </summary>
		[SerializeField] private bool isSmall;

		private BetterOutline outline;
		protected BetterOutline Outline
		{
			get
			{
				if (outline == null) {
					outline = GetComponent<BetterOutline> ();
				}

				return outline;
			}
		}

		private DepthEffect depth;
		protected DepthEffect Depth
		{
			get 
			{
				if (depth == null) {
					depth = GetComponent<DepthEffect> ();	
				}

				return depth;
			}
		}

		private void Awake ()
		{
			SetFixedValues ();
			SetExtendedFixedValues ();

			SetColor ();
		}

		private void SetFixedValues ()
		{
			Depth.OnlyInitialCharactersGenerateDepth = true;
			Depth.Iterations = 1;
			Depth.DepthPerspectiveStrength = new Vector2(0, 0);

			Outline.enabled = true;
			Outline.HqOutline = false;

			Outline.OnlyInitialCharactersGenerateDepth = true;
			if (isSmall) {
				Outline.effectDistance = new Vector2 (1, 1);
				Depth.EffectDirectionAndDepth = new Vector2 (0, -2);
			} else {
				Outline.effectDistance = new Vector2 (2, 2);
				Depth.EffectDirectionAndDepth = new Vector2 (0, -6);
			}
		}

		/// <summary>
		/// Runs after SetFixedValues and before SetColor, so an override can replace the size
		/// presets while the color step still applies last.
		/// </summary>
		protected virtual void SetExtendedFixedValues()
		{
		}

		private void SetColor()
		{
			// UseThemeColor matches no case, so colors stay as they are. Reading the outline field
			// is valid in each case because the Outline getter called just before has filled it.
			switch (fixedColorType) {
			case FixedColorTypeEnum.BlueButtonText:
				Outline.effectColor = ColorExtension.HexToColor (0x002A527F);
				Depth.effectColor = outline.effectColor;
				break;
			case FixedColorTypeEnum.PinkButtonText:
				Outline.effectColor = ColorExtension.HexToColor (0x63004F7F);
				Depth.effectColor = outline.effectColor;
				break;
			case FixedColorTypeEnum.YellowButtonText:
				Outline.effectColor = ColorExtension.HexToColor (0x954A0061);
				Depth.effectColor = outline.effectColor;
				break;
			case FixedColorTypeEnum.GreenButtonText:
				Outline.effectColor = ColorExtension.HexToColor (0x12270B7F);
				Depth.effectColor = outline.effectColor;
				break;
			case FixedColorTypeEnum.BannerPurpleText:
				Outline.effectColor = ColorExtension.HexToColor (0x3D005D7B);
				Depth.effectColor = outline.effectColor;
				break;
			case FixedColorTypeEnum.BannerPinkText:
				Outline.effectColor = ColorExtension.HexToColor (0x8C004B58);
				Depth.effectColor = outline.effectColor;
				break;
			case FixedColorTypeEnum.BannerBlueText:
				Outline.effectColor = ColorExtension.HexToColor (0x012F597B);
				Depth.effectColor = outline.effectColor;
				break;
			case FixedColorTypeEnum.BannerGreenText:
				Outline.effectColor = ColorExtension.HexToColor (0x134C007F);
				Depth.effectColor = outline.effectColor;
				break;
			case FixedColorTypeEnum.PeekText:
				Outline.effectColor = ColorExtension.HexToColor (0xB2680048);
				Depth.effectColor = outline.effectColor;
				break;
			case FixedColorTypeEnum.PriceText:
				Outline.effectColor = ColorExtension.HexToColor (0xC855003D);
				Depth.effectColor = outline.effectColor;
				break;
			case FixedColorTypeEnum.HeartText:
				Outline.effectColor = ColorExtension.HexToColor (0x5400023D);
				Depth.effectColor = outline.effectColor;
				break;
			case FixedColorTypeEnum.CurrencyText:
				// CurrencyText is the only case that gives outline and depth different colors.
				Outline.effectColor = ColorExtension.HexToColor (0xFFFFFF57);
				Depth.effectColor = ColorExtension.HexToColor (0x58240363);
				break;
			case FixedColorTypeEnum.TextOnLightBackground:
				// Disables the outline and forces depth (0, -6) even when isSmall set (0, -2)
				// earlier, because SetColor runs after SetFixedValues.
				Outline.enabled = false;
				Depth.effectColor = ColorExtension.HexToColor (0xC3C3C363);
				Depth.EffectDirectionAndDepth = new Vector2 (0, -6);
				break;
			case FixedColorTypeEnum.Custom:
				// Custom copies fixedColor, so the FixedColor setter recolors right away.
				Outline.effectColor = this.FixedColor;
				Depth.effectColor = outline.effectColor;
				break;
			}
		}

		private void OnValidate ()
		{
			SetFixedValues ();
			SetExtendedFixedValues ();

			SetColor ();
		}
	}
}
