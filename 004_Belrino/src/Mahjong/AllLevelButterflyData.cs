using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// The levels of all worlds that can be played as butterfly levels, each with the range of win
	/// chances its seeds cover.
	/// </summary>
	public class AllLevelButterflyData : ScriptableObject
	{
		[Serializable]
		public class LevelEntry
		{
			public int worldIndex;
			public int levelIndex;
			public float minWinChance;
			public float maxWinChance;
		}

		[SerializeField]
		private List<LevelEntry> levels = new List<LevelEntry>();

		/// <summary>
		/// A random level whose win chances cover the target; any level when none does.
		/// </summary>
		public WorldLevelIndex FetchRandomLevel(float targetChance)
		{
			Assert.IsTrue(levels.Count > 0, "levels.Count > 0");

			var matching = levels.Where(l => l.minWinChance <= targetChance && targetChance <= l.maxWinChance).ToList();
			var candidates = matching.Count > 0 ? matching : levels;
			var level = candidates[UnityEngine.Random.Range(0, candidates.Count)];

			return new WorldLevelIndex(level.worldIndex, level.levelIndex);
		}
	}
}
