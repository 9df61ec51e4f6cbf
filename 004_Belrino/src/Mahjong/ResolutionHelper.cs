using UnityEngine;

namespace Belrino.Mahjong
{
	/**
	 * For certain situations, it may be necessary to know some
	 * resolution-related numbers
	 */
	public static class ResolutionHelper
	{

		// Original size
		public static readonly int BaseWidth = 750;
		/// <summary>
		/// Reference portrait layout the UI was laid out for, 750 by 1334.
		/// </summary>
		public static readonly int BaseHeight = 1334;

		// Original dpi
		public static readonly float Default_dpi = 160;


		/**
		 * Transforms original height into current width
		 */
		public static float GetScreenWidth(float height)
		{
			float screenX = Screen.width;
			float screenY = Screen.height;
			// Example: on 1080x1920 with height 1334, the result is 1080/1920*1334, about 750.4.
			return screenX / screenY * height;
		}

		/**
		 * Transforms original height into current width
		 */
		public static float GetScreenWidth()
		{
			float screenX = Screen.width;
			float screenY = Screen.height;
			return screenX / screenY * BaseHeight;
		}

		/**
		 * Transforms original width into current height
		 */
		public static float GetScreenHeight()
		{
			float screenX = Screen.width;
			float screenY = Screen.height;
			// Keeps the aspect ratio; 1080x1920 gives 1920/1080*750, about 1333.3.
			return screenY / screenX * BaseWidth;
		}

		/**
		 * Returns the factor by which the original height has to be multiplied
		 * to give the current height
		 */
		public static float HeightFactor()
		{
			// Example: a 2668 pixel tall screen gives 2.
			return (float)Screen.height / BaseHeight;
		}

		/**
		 * gets the current display's dpi
		 * if there is no valid dpi (e.g. when executed on Unity editor),
		 * the default dpi is returned
		 */
		private static float GetDPI()
		{
			// Screen.dpi reports 0 when unknown, which would otherwise turn every size into 0.
			return Screen.dpi == 0 ? Default_dpi : Screen.dpi;
		}

		/**
		 * Converts a dp to a px value
		 */
		public static float DpToPx(float dp)
		{
			// At 320 dpi, 10 dp gives 20 px.
			return (dp * GetDPI() / Default_dpi);
		}

		public static float DpToPx(int dp)
		{
			return DpToPx((float)dp);
		}
	}
}
