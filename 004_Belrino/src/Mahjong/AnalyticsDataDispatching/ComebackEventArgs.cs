namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the comeback data as the event payload. It is null until AnalyticsComebackData is set.
	/// </summary>
	public class ComebackEventArgs : AnalyticsEventArgs
	{
		public ComebackEventArgs()
		{
		}

		public AnalyticsComebackData AnalyticsComebackData { get; set; }

		public override AnalyticsData EventData
		{
			get { return AnalyticsComebackData; }
		}
	}
}
