namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the ad data as the event payload. It is null until AnalyticsAdData is set.
	/// </summary>
	public class AdEventArgs : AnalyticsEventArgs
	{
		public AdEventArgs()
		{
		}

		public AnalyticsAdData AnalyticsAdData { get; set; }

		public override AnalyticsData EventData
		{
			get { return AnalyticsAdData; }
		}
	}
}
