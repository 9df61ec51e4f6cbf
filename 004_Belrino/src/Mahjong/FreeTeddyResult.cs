/*
 * Tile results carrying the score for a trunk and for a freed teddy.
 */
namespace Belrino.Mahjong
{
	public class TrunkResult : TileResult
	{
		public int Score { get; set; }
	}

	public class FreeTeddyResult : TileResult
	{
		public int Score { get; set; }
	}
}
