/*
 * Adds no members to TileResult, so only its type sets it apart.
 */
namespace Belrino.Mahjong
{
	public class TileBlockedUpdateResult : TileResult
	{
	}
}
