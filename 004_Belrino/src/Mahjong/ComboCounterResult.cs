/*
 * A plain mutable holder for a combo's multiplier, duration and remaining percentage.
 */
namespace Belrino.Mahjong
{
	public class ComboCounterResult
	{
		public int Multiplier { get; set; }
		public float Duration { get; set; }
		public float RemainingPercentage { get; set; } 
	}
}
