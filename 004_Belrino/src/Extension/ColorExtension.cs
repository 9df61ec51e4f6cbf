/*
 * Builds a Color from a 0xRRGGBBAA integer; for example, 0xFF000080 gives red with alpha 128/255,
 * about 0.5.
 */
using UnityEngine;

namespace Belrino.Extension
{
	public static class ColorExtension 
	{
		public static Color HexToColor(uint HexVal)
		{
			byte r1 = (byte)((HexVal >> 24) & 0xFF);
			byte g1 = (byte)((HexVal >> 16) & 0xFF);
			byte b1 = (byte)((HexVal >> 8) & 0xFF);
			byte a1 = (byte)((HexVal) & 0xFF);

			return new Color(r1/255f, g1/255f, b1/255f, a1/255f);
		}
	}
}
