/*
 * Base payload that carries an FTUE game state into FTUE steps.
 */
namespace Belrino.Mahjong
{
	public class FTUEBaseData
	{
		public FTUEGameState gameState;
	}
}
