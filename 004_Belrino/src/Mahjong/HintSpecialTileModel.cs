/*
 * Special tile model for hint tiles: the constructor asserts the hint type, and GetTileData
 * rebuilds tile data from the bounds, special type and stone type.
 */
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class HintSpecialTileModel : SpecialTileModel
	{
		public const int MatchesToHighlight = 2;

		public HintSpecialTileModel(TileData tileData) :
			base(tileData)
		{
			Assert.IsTrue(tileData.SpecialType == SpecialType.Hint, "tileData.SpecialType == SpecialType.Hint");
		}

		public override TileData GetTileData()
		{
			return new TileData(this.Bounds, this.SpecialType, this.StoneType);
		}
	}
}
