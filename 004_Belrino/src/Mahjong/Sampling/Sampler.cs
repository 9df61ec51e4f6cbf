/*
 * Base state for level sampling. It stores the level, the sampler logic and whether a solvable
 * configuration is wanted. It declares protected counters, a result, an iteration limit and
 * callback delegate types for derived samplers, and only levelData is asserted non-null.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong.Sampling
{
	public class Sampler
	{
		public delegate void SampleCallback(SampleResult SampleResult);
		protected delegate void SampleLevelCallback(GameState gameState);
		protected delegate void SampleMovesCallback(int tilesTaken);
		/// <summary>
		/// Static, so one flag is shared by all Sampler instances.
		/// </summary>
		public static bool isSampling = false;

		protected const int MaximumIterations = 100;

		protected LevelData levelData;
		protected SampleResult sampleResult;
		protected SamplerLogic samplerLogic;
		protected int samplingAmount;
		protected int currentSamplingIndex;
		protected bool createSolvableConfiguration;

		public Sampler(LevelData levelData, SamplerLogic samplerLogic, bool createSolvableConfiguration = true)
		{
			Assert.IsTrue(levelData != null, "levelData != null");

            this.levelData = levelData;
			this.samplerLogic = samplerLogic;
			this.createSolvableConfiguration = createSolvableConfiguration;
		}
	}
}
