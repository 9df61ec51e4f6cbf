namespace Belrino.Mahjong
{
	/// <summary>
	/// Base of every per-tile outcome of a move; Tile is the tile the outcome belongs to.
	/// </summary>
	public class TileResult
	{
		public TileModel Tile { get; set; }
	}
}
