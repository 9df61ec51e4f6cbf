/*
 * Typed view over the inherited DataDict for a screen name, an absolute level and a level
 * distance. Getters read through GetValueOrDefault, and setters replace the keyed entry with a new
 * AnalyticsDataEntry.
 */
using UnityEngine;


namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class AnalyticsDogData : AnalyticsData
	{
		public string DogCurrentScreen {
			get {
				return GetValueOrDefault<string>("dogCurrentScreen");
			}
			set {
				DataDict["dogCurrentScreen"] = new AnalyticsDataEntry<string>(value);
			}
		}

		public int? CurrentPlayingAbsLevel {
			get {
				return GetValueOrDefault<int?>("currentPlayingAbsLevel");
			}
			set {
				DataDict["currentPlayingAbsLevel"] = new AnalyticsDataEntry<int?>(value);
			}
		}

		public int? LevelDistance {
			get {
				return GetValueOrDefault<int?>("levelDistance");
			}
			set {
				DataDict["levelDistance"] = new AnalyticsDataEntry<int?>(value);
			}
		}

	}

}
