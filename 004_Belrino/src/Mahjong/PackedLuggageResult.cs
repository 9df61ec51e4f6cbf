/*
 * Tile result for packed luggage, with its score and its target trunk result.
 */
namespace Belrino.Mahjong
{
	public class PackedLuggageResult : TileResult
	{
		public TrunkResult TrunkToMatch { get; set; }

		public int Score { get; set; }
	}
}
