namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the challenge data as the event payload. It is null until ChallengeData is set.
	/// </summary>
	public class ChallengeEventArgs : AnalyticsEventArgs
	{
		public ChallengeEventArgs()
		{
		}

		public AnalyticsChallengeData ChallengeData { get; set; }

		public override AnalyticsData EventData
		{
			get { return ChallengeData; }
		}
	}
}
