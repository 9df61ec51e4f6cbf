/*
 * Accumulates the outcome of automated runs for one level, seed and sampler logic: counts of wins,
 * losses and continues, and the share of tiles played in lost runs. AddResult merges another
 * result for the same triple, and ToString prints a summary line built from the derived sample
 * count, win chance and average.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong.Sampling
{
	public class SampleResult
	{
		/// <summary>
		/// Placeholders are not in argument order: {7} is the logic name, and {8}-{9} are the
		/// lowest and highest share of tiles played in lost runs.
		/// </summary>
		const string FormatString = "Sampled '{0}' with logic {7} and seed {1} {2} times. {3} times won and {4} times lost. Win percentage {5}. Avg percent of tiles played {6} ({8}-{9}).";

		public SampleResult()
		{
			// Starts at 1 so the first Mathf.Min in AddResult takes the other result's value
			// whenever it is lower; the maximum starts at the default 0 for the same reason with
			// Mathf.Max.
			this.MinTilesPlayedWhenLostPCT = 1f;
		}

		public string LevelName { get; set; }
		public string SamplerLogicName { get; set; }
		public int SeedNo { get; set; }
		public int TilesTaken { get; set; }
		public float TilesPlayedPCTSum { get; set; }
		public float MinTilesPlayedWhenLostPCT { get; set; }
		public float MaxTilesPlayedWhenLostPCT { get; set; }
		public int WinAmount { get; set; }
		public int LostAmount { get; set; }
		public int ContinueWithShuffleAmount { get; set; }
		public int ContinueWithBombAmount { get; set; }

		public int SampleAmount { get { return this.WinAmount + this.LostAmount; } }

		public float WinChance
		{
			// Float division, so with no samples the result is NaN. Example: 3 wins and 1 loss
			// give 0.75, shown as a percentage with one decimal by the P1 format.
			get { return (float)this.WinAmount / this.SampleAmount; }
		}

		public float AvgTilesPlayedWhenLostPCT
		{
			get
			{
				// Zero losses give 0 instead of a division by zero. Example: a sum of 1.8 over 3
				// losses gives 0.6.
				return Mathf.Approximately(this.LostAmount, 0) ? 0 : this.TilesPlayedPCTSum / this.LostAmount;
			}
		}

		public override string ToString()
		{
			return string.Format(
				FormatString,
				this.LevelName,
				this.SeedNo,
				this.SampleAmount,
				this.WinAmount,
				this.LostAmount,
				this.WinChance.ToString("P1"),
				this.AvgTilesPlayedWhenLostPCT.ToString("F1"),
				this.SamplerLogicName,
				this.MinTilesPlayedWhenLostPCT,
				this.MaxTilesPlayedWhenLostPCT
			);
		}

		/// <summary>
		/// Asserts that both results share seed, level and logic, then adds the counters and widens
		/// the min and max range.
		/// </summary>
		public void AddResult(SampleResult other)
		{
			Assert.IsTrue(this.SeedNo == other.SeedNo, "SeedNo == other.SeedNo");
			Assert.IsTrue(this.LevelName == other.LevelName, "LevelName == other.LevelName");
			Assert.IsTrue(this.SamplerLogicName == other.SamplerLogicName, "SamplerLogic == other.SamplerLogic");

			this.TilesTaken += other.TilesTaken;
			this.TilesPlayedPCTSum += other.TilesPlayedPCTSum;
			this.MinTilesPlayedWhenLostPCT = Mathf.Min(this.MinTilesPlayedWhenLostPCT, other.MinTilesPlayedWhenLostPCT);
			this.MaxTilesPlayedWhenLostPCT = Mathf.Max(this.MaxTilesPlayedWhenLostPCT, other.MaxTilesPlayedWhenLostPCT);
			this.WinAmount += other.WinAmount;
			this.LostAmount += other.LostAmount;
			this.ContinueWithShuffleAmount += other.ContinueWithShuffleAmount;
			this.ContinueWithBombAmount += other.ContinueWithBombAmount;
		}
	}
}
