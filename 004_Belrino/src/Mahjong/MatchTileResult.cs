/*
 * A TileResult subtype that carries the match in a public MatchResult field.
 */
namespace Belrino.Mahjong
{
	public class MatchTileResult : TileResult
	{
		public MatchResult MatchResult;
	}
}
