/*
 * Tile result that also carries a special result and board update.
 */
namespace Belrino.Mahjong
{
	public class SpecialTileResult : TileResult
	{
		public SpecialTileResult()
		{
		}

		public SpecialResult SpecialResult { get; set; }
		public UpdateBoardResult UpdateBoardResult { get; set; }
	}
}
