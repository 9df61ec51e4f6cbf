/*
 * Special tile model for bombs: the constructor asserts the bomb type, and GetTileData rebuilds
 * tile data from the bounds, special type and stone type.
 */
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class BombSpecialTileModel : SpecialTileModel
	{
		public const int BombMatchesAmount = 2;

		public BombSpecialTileModel(TileData tileData) :
			base(tileData)
		{
			Assert.IsTrue(tileData.SpecialType == SpecialType.Bomb, "tileData.SpecialType == SpecialType.Bomb");
		}

		public override TileData GetTileData()
		{
			return new TileData(this.Bounds, this.SpecialType, this.StoneType);
		}
	}
}
