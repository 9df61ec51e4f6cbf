/*
 * A ScriptableObject holding goal tables per challenge type. GetGoal indexes the goals of the
 * first entry matching the type. IsCurrentlyPossible gates a type on the player's max progress
 * and, for stars, the remaining room.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;

namespace Belrino.Mahjong
{
	[System.Serializable]
	public struct ChallengeGoal 
	{
		public ChallengeType type;
		public int[] goals;
		public WorldLevelIndex minLevel;

		public bool IsCurrentlyPossible() {
			bool result = DataFramework.Instance.UserData.Progress.Max >= minLevel;

			if(type == ChallengeType.Stars) {
				// The ceiling is MaxWorlds * 60 * 3. With 2 worlds that is 360, so Stars stays
				// possible while StarCount is below 360 minus goals[2].
				result &= (DataFramework.Instance.UserData.Progress.StarCount() < 
					DataFramework.Instance.GameConfig.GameParameters.MaxWorlds * 60 * 3 - goals[2]);
			}

			return result;
		}
	}

	public class ChallengeGoals : ScriptableObject
	{
		[SerializeField]
		private List<ChallengeGoal> goals;
		[SerializeField]
		private WorldLevelIndex minLevel;

		public int GetGoal(int index, ChallengeType type)
		{
			// First throws InvalidOperationException when no entry has the type. The index must
			// lie inside that entry's goals array.
			return goals.First(g => g.type == type).goals[index];
		}

		public List<ChallengeGoal> Goals { get { return goals; } }
		public WorldLevelIndex MinLevel { get { return minLevel; } }
	}
}
