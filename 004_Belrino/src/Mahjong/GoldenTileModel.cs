/*
 * A matchable tile whose snapshot has the Golden type, with LookupNumber fixed at 43 for every
 * instance.
 */
namespace Belrino.Mahjong
{
	public class GoldenTileModel : MatchableTileModel
	{
		public GoldenTileModel(TileData tileData) : base(tileData)
		{
			LookupNumber = 43;
		}

		public override TileData GetTileData()
		{
			return new TileData(Bounds, TileType.Golden, StoneType);
		}

		public override string ToString()
		{
			return base.ToString() + " GoldenTile";
		}
	}
}
