/*
 * Typed view over the inherited DataDict for challenge analytics events. Each getter reads its key
 * through GetValueOrDefault, and each setter swaps in a new AnalyticsDataEntry. Assigning a
 * property therefore replaces the stored entry rather than changing it.
 */
using UnityEngine;


namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsChallengeData : AnalyticsData
	{
		/// <summary>
		/// These keys are filled from a Challenge's type, level, collected amount and goal when its
		/// claimed or progress events are built.
		/// </summary>
		public string ChallengeType {
			get {
				return GetValueOrDefault<string>("challengeType");
			}
			set {
				DataDict["challengeType"] = new AnalyticsDataEntry<string>(value);
			}
		}

		public int? ChallengeLevel {
			get {
				return GetValueOrDefault<int?>("challengeLevel");
			}
			set {
				DataDict["challengeLevel"] = new AnalyticsDataEntry<int?>(value);
			}
		}

		public int? ChallengeGoalAmount {
			get {
				return GetValueOrDefault<int?>("challengeGoalAmount");
			}
			set {
				DataDict["challengeGoalAmount"] = new AnalyticsDataEntry<int?>(value);
			}
		}

		public int? ChallengeProgress {
			get {
				return GetValueOrDefault<int?>("challengeProgress");
			}
			set {
				DataDict["challengeProgress"] = new AnalyticsDataEntry<int?>(value);
			}
		}
	}
}
