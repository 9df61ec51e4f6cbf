namespace Belrino.Mahjong.AnalyticsDataDispatching
{
    /// <summary>
    /// Tournament event payload; the event itself is the information, so it carries no keys.
    /// </summary>
    public class AnalyticsTournamentData : AnalyticsData
    {
        public AnalyticsTournamentData()
        {
        }
    }
}
