/*
 * A TileResult subtype whose TileToDeselect property can hold an accompanying DeselectTileResult.
 */
namespace Belrino.Mahjong
{
	public class SelectTileResult : TileResult
	{
		public DeselectTileResult TileToDeselect { get; set; }
	}
}
