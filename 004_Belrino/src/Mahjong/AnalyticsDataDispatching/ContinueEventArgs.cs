namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the continue data as the event payload. It is null until ContinueData is set.
	/// </summary>
	public class ContinueEventArgs : AnalyticsEventArgs
	{
		public ContinueEventArgs()
		{
		}

		public AnalyticsContinueData ContinueData { get; set; }

		public override AnalyticsData EventData
		{
			get { return ContinueData; }
		}
	}
}
