namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the initial load data as the event payload. It is null until InitialData is set.
	/// </summary>
	public class InitialLoadEventArgs : AnalyticsEventArgs
	{
		public InitialLoadEventArgs()
		{
		}

		public AnalyticsInitialLoadData InitialData { get; set; }

		public override AnalyticsData EventData
		{
			get { return InitialData; }
		}
	}
}
