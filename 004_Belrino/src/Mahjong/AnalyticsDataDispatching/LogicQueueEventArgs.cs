namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the logic queue data as the event payload. It is null until LogicQueueData is set.
	/// </summary>
	public class LogicQueueEventArgs : AnalyticsEventArgs
	{
		public LogicQueueEventArgs()
		{
		}

		public AnalyticsLogicQueueData LogicQueueData { get; set; }

		public override AnalyticsData EventData
		{
			get { return LogicQueueData; }
		}
	}
}
