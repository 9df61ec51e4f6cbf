/*
 * Accumulates one level's counters: running time, continues, score, moves and power-up uses per
 * special type.
 */
using System.Collections.Generic;

namespace Belrino.Mahjong
{
	public class TrackingData
	{
		public float RunningTime
		{ get; set; }

		public int ContinueCount
		{ get; set; }

		public int Score
		{ get; set; }

		public int Moves
		{ get; set; }

		private readonly Dictionary<SpecialType, int> powerUpsUsed = new Dictionary<SpecialType, int> ();

		/// <summary>
		/// A type's first use creates an entry at zero and then increments it, so its count becomes
		/// 1.
		/// </summary>
		public void IncreasePowerUpUsed(SpecialType type)
		{
			if (!powerUpsUsed.ContainsKey (type))
			{
				powerUpsUsed [type] = 0;
			}
			powerUpsUsed [type]++;
		}

		/// <summary>
		/// Types that were never used report 0 instead of throwing.
		/// </summary>
		public int GetPowerUpUseCount(SpecialType type)
		{
			int value;
			return (powerUpsUsed.TryGetValue (type, out value)) ? value : 0;
		}

		/// <summary>
		/// LevelTracking doesn't call this method; it replaces the whole instance instead.
		/// </summary>
		public void ResetValues ()
		{
			powerUpsUsed.Clear ();
			RunningTime = 0f;
			ContinueCount = 0;
			Score = 0;
			Moves = 0;
		}
	}
}
