namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the log data as the event payload. It is null until LogData is set.
	/// </summary>
	public class LogEventArgs : AnalyticsEventArgs
	{
		public LogEventArgs()
		{
		}

		public AnalyticsLogData LogData { get; set; }

		public override AnalyticsData EventData
		{
			get { return LogData; }
		}
	}
}
