/*
 * A SpecialResult subtype that adds a settable count of remaining highlights.
 */
namespace Belrino.Mahjong
{
	public class HintSpecialResult : SpecialResult
	{
		public int RemainingHighlights { get; set; }
	}
}
