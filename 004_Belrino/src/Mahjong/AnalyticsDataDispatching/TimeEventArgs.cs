namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the scene loading data as the event payload. It is null until TimeData is set.
	/// </summary>
	public class TimeEventArgs : AnalyticsEventArgs
	{
		public TimeEventArgs()
		{
		}

		public AnalyticsSceneLoadingData TimeData { get; set; }

		public override AnalyticsData EventData
		{
			get { return TimeData; }
		}
	}
}
