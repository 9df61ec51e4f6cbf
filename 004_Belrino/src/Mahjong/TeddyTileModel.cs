/*
 * A tile model whose snapshot has the Teddy type, with its current bounds and stone type.
 */
namespace Belrino.Mahjong
{
	public class TeddyTileModel : TileModel
	{
		public TeddyTileModel(TileData tileData) : base(tileData)
		{
		}

		public override TileData GetTileData()
		{
			return new TileData(Bounds, TileType.Teddy, StoneType);
		}

		public override string ToString()
		{
			return base.ToString() + " TeddyTile";
		}
	}
}
