/*
 * Holds four serialized sprites, one per side, and GetSprite picks one by NeighbourFlags; any
 * value but those four single sides, combinations included, yields null.
 */
using UnityEngine;

namespace Belrino.Mahjong {
    [System.Serializable]
    public class EnvelopeSprites {
        public Sprite top;
        public Sprite bottom;
        public Sprite left;
        public Sprite right;

		public Sprite GetSprite(NeighbourFlags side) {
			switch (side) {
				case NeighbourFlags.Top:
					return top;
				case NeighbourFlags.Bottom:
					return bottom;
				case NeighbourFlags.Left:
					return left;
				case NeighbourFlags.Right:
					return right;
				default:
					return null;
			}
		}
    }
}
