/*
 * Immutable position and score for a floating score popup shown without tiles.
 */
using JetBrains.Annotations;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public struct ScoreEffectData
	{
		private readonly Vector3 position;
		private readonly int score;

		public ScoreEffectData (Vector3 position, int score)
		{
			// The score must be positive, so data built here never equals
			// default(ScoreEffectData).
			Assert.IsTrue(score > 0, "score > 0");

			this.position = position;
			this.score = score;
		}

		public Vector3 Position
		{
			get { return position; }
		}

		public int Score
		{
			get { return score; }
		}
	}
}
