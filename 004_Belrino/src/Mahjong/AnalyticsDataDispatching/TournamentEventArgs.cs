/*
 * Event arguments whose EventData returns the TournamentData value, which is null until it is set.
 */
namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	public class TournamentEventArgs : AnalyticsEventArgs
	{
		public TournamentEventArgs()
		{
		}

		public AnalyticsTournamentData TournamentData { get; set; }

		public override AnalyticsData EventData
		{
			get { return TournamentData; }
		}
	}
}
