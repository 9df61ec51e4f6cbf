namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the focus data as the event payload. It is null until FocusData is set.
	/// </summary>
	public class FocusEventArgs : AnalyticsEventArgs
	{
		public FocusEventArgs()
		{
		}

		public AnalyticsFocusData FocusData { get; set; }

		public override AnalyticsData EventData
		{
			get { return FocusData; }
		}
	}
}
