/*
 * Persists one challenge slot in PlayerPrefs, with the level number appended to every key, so two
 * Challenge objects with the same level share all stored state. Init resets a slot to a new type
 * and goal. IncreaseProgress adds to Collected, capped at the goal. Setting Claimed snapshots
 * Depleted, notifies DataFramework's Challenges and, when true, fires an instant claimed event.
 * TrackCurrentProgress reports only slots that are unclaimed and undepleted.
 */
using System;
using UnityEngine;

using Belrino.Mahjong.AnalyticsDataDispatching;

namespace Belrino.Mahjong
{
	public class Challenge
	{

		/// <summary>
		/// Caches Type. None means not yet loaded, so a slot whose stored type is None is read from
		/// PlayerPrefs again on every access.
		/// </summary>
		private ChallengeType type;

		public Challenge(int level) {
			ChallengeLevel = level;
		}

		public int ChallengeLevel { get; private set; }

		public int GoalAmount {
			get {
				return PlayerPrefs.GetInt("ChallengeGoal" + ChallengeLevel, 0);
			}
			set {
				PlayerPrefs.SetInt("ChallengeGoal" + ChallengeLevel, value);
			}
		}

		public int Collected {
			get {
				return PlayerPrefs.GetInt("ChallengeCollected" + ChallengeLevel, 0);
			}
			set {
				PlayerPrefs.SetInt("ChallengeCollected" + ChallengeLevel, value);
			}
		}

		public int Depleted {
			get {
				return PlayerPrefs.GetInt("ChallengeDepleted" + ChallengeLevel, 0);
			}
			set {
				PlayerPrefs.SetInt("ChallengeDepleted" + ChallengeLevel, value);
			}
		}

		public int ClaimedDepletedState {
			get {
				return PlayerPrefs.GetInt("ChallengeClaimedDepletedState" + ChallengeLevel, 0);
			}
			set {
				PlayerPrefs.SetInt("ChallengeClaimedDepletedState" + ChallengeLevel, value);
			}
		}

		public bool Claimed {
			get {
				// The default of 1 makes a level with nothing stored count as claimed, so
				// TrackCurrentProgress skips it.
				return Convert.ToBoolean(PlayerPrefs.GetInt("ChallengeClaimed" + ChallengeLevel, 1));
			}
			set {
				PlayerPrefs.SetInt("ChallengeClaimed" + ChallengeLevel, Convert.ToInt32(value));
				// Any assignment to Claimed, even false, overwrites the snapshot with the current
				// Depleted count.
				ClaimedDepletedState = Depleted;
				DataFramework.Instance.Challenges.DailyChallengeClaimed();

				if(value) {
					var data = new AnalyticsChallengeData() {
						ChallengeType = Type.ToString(),
						ChallengeLevel = ChallengeLevel,
						ChallengeProgress = Collected,
						ChallengeGoalAmount = GoalAmount
					};

					DataFramework.Instance.AnalyticsDataDispatcher.FireChallengeClaimed(data, AnalyticsFireMode.Instant);
				}
			}
		}

		public ChallengeType Type {
			get {
				if(type == ChallengeType.None) {
					type = (ChallengeType)Enum.Parse(typeof(ChallengeType), PlayerPrefs.GetString("ChallengeType" + ChallengeLevel, "None"));
				}

				return type;
			}
			private set {
				type = value;
				PlayerPrefs.SetString("ChallengeType" + ChallengeLevel, value.ToString());
			}
		}

		public void IncreaseProgress(ChallengeType type, int amount) {
			// Compares with Type, so the stored type is loaded if the cached field is still None.
			if ((Type != type) || (Depleted > 0) || Challenges.BlockDailyChallengeProgress)
				return;
			// Collected is clamped to the goal. For example, goal 10, collected 8 and amount 5
			// store 10.
			Collected = Math.Min(Collected + amount, GoalAmount);
		}

		public void TrackCurrentProgress() {
			if(Claimed || Depleted > 0) {
				return;
			}

			var data = new AnalyticsChallengeData() {
				ChallengeType = Type.ToString(),
				ChallengeLevel = ChallengeLevel,
				ChallengeProgress = Collected,
				ChallengeGoalAmount = GoalAmount
			};

			DataFramework.Instance.AnalyticsDataDispatcher.FireChallengeProgress(data, AnalyticsFireMode.Instant);
		}

		public void Init(ChallengeType type, int goalAmount) {
			GoalAmount = goalAmount;
			Type = type;

			// Depleted is reset before Claimed is assigned, so the snapshot taken in the Claimed
			// setter is 0. Claimed = false still calls DailyChallengeClaimed but fires no claimed
			// event.
			Depleted = 0;
			ClaimedDepletedState = 0;
			Claimed = false;
			Collected = 0;
		}
	}
}
