/*
 * Holds an item's Y/Z rotations, layer, scale and Unity local position; layer defaults to 3, scale
 * to 1.
 */
using UnityEngine;
namespace Belrino.Mahjong
{
	internal class ItemData
	{
		public int yRot;

		public int zRot;

		public int layer = 3;

		public float scale = 1f;

		public Vector3 localPos;
	}
}
