/*
 * Exposes a nullable watched count stored under the "watchedCount" key of the inherited data
 * dictionary.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    public class AnalyticsFreeGoldAdData : AnalyticsData
    {
        public int? WatchedCount { get => GetValueOrDefault<int?>("watchedCount"); set => DataDict["watchedCount"] = new AnalyticsDataEntry<int?>(value); }
    }
}
