/*
 * Special tile model for time tiles: the constructor asserts the time type, and GetTileData
 * rebuilds tile data from the bounds, special type and stone type.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class TimeSpecialTileModel : SpecialTileModel
	{
		public TimeSpecialTileModel(TileData tileData) :
			base(tileData)
		{
			Assert.IsTrue(tileData.SpecialType == SpecialType.Time, "tileData.SpecialType == SpecialType.Time");
		}

		public override TileData GetTileData()
		{
			return new TileData(this.Bounds, this.SpecialType, this.StoneType);
		}
	}
}
