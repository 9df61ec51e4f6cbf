/*
 * Exposes four tile-set fields as nullable int properties over the inherited DataDict, each under
 * its own fixed string key, which its getter and setter must spell alike.
 */
using UnityEngine;

namespace Belrino.Mahjong.AnalyticsDataDispatching {
	public class AnalyticsTileSetData : AnalyticsData {
		public AnalyticsTileSetData () {}
		public int? TileSetId {
			get {
				return GetValueOrDefault<int?> ("tileSetId");
			}
			set {
				// Indexer assignment replaces any earlier entry for the key, and assigning null
				// still stores an entry wrapping null.
				DataDict ["tileSetId"] = new AnalyticsDataEntry<int?>(value);
			}
		}

		public int? TileSetEventId {
			get {
				return GetValueOrDefault<int?> ("tileSetEventId");
			}
			set {
				DataDict ["tileSetEventId"] = new AnalyticsDataEntry<int?>(value);
			}
		}

		public int? TileSetButterflyProgress {
			get {
				return GetValueOrDefault<int?> ("tileSetButterflyProgress");
			}
			set {
				DataDict ["tileSetButterflyProgress"] = new AnalyticsDataEntry<int?>(value);
			}
		}

		public int? TileSetButterflyGoal {
			get {
				return GetValueOrDefault<int?> ("tileSetButterflyGoal");
			}
			set {
				DataDict ["tileSetButterflyGoal"] = new AnalyticsDataEntry<int?>(value);
			}
		}
	}
}
