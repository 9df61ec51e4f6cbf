/*
 * Holds the sprite renderers of an envelope's four sides, its seal and root object, and swaps each
 * side between the open and closed sprite sets assigned through OpenSprites and ClosedSprites.
 */
using System;
using UnityEngine;
using UnityEngine.Assertions;

using Object = UnityEngine.Object;

namespace Belrino.Mahjong
{
	[Serializable]
	public class EnvelopeRenderers
	{
		public SpriteRenderer/*!*/ top;
		public SpriteRenderer/*!*/ bottom;
		public SpriteRenderer/*!*/ left;
		public SpriteRenderer/*!*/ right;

		public SpriteRenderer/*!*/ seal;

		public GameObject/*!*/ go;

		/// <summary>
		/// Only the four single side flags map to a renderer; any other value, including combined
		/// flags, returns null.
		/// </summary>
		private SpriteRenderer GetRenderer(NeighbourFlags side)
		{
			switch(side)
			{
				case NeighbourFlags.Top: return this.top;
				case NeighbourFlags.Bottom: return this.bottom;
				case NeighbourFlags.Left: return this.left;
				case NeighbourFlags.Right: return this.right;
				default: return null;
			}
		}

		public SpriteRenderer[]/*!*/ AllRenderers
		{
			// Builds a new array on each read, with the seal last.
			get { return new[] { this.top, this.bottom, this.left, this.right, this.seal }; }
		}

		public /*?*/ EnvelopeSprites OpenSprites { get; set; }
		public /*?*/ EnvelopeSprites ClosedSprites { get; set; }

		/// <summary>
		/// OpenSprites or ClosedSprites must be set before the matching call, and side must be a
		/// single side flag. Opening lowers left and top to sorting order 0 while bottom and right
		/// keep their order; closing sets 4 on any side.
		/// </summary>
		public void SetOpenSide(NeighbourFlags side, bool open)
		{
			if(open)
			{
				SpriteRenderer renderer = this.GetRenderer(side);
				renderer.sprite = OpenSprites.GetSprite(side);

				if(side == NeighbourFlags.Left || side == NeighbourFlags.Top)
				{
					renderer.sortingOrder = 0;
				}
			}
			else
			{
				SpriteRenderer renderer = this.GetRenderer(side);
				this.GetRenderer(side).sprite = this.ClosedSprites.GetSprite(side);
				renderer.sortingOrder = 4;
			}
		}
	}
}
