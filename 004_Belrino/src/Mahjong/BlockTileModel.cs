/*
 * A tile model whose snapshot from GetTileData always has the Block tile type, with its current
 * bounds and stone type.
 */
namespace Belrino.Mahjong
{
	public class BlockTileModel : TileModel
	{
		public BlockTileModel(TileData tileData) : base(tileData)
		{
		}

		public override TileData GetTileData()
		{
			return new TileData(Bounds, TileType.Block, StoneType);
		}

		public override string ToString()
		{
			return base.ToString() + " BlockTile";
		}
	}
}
