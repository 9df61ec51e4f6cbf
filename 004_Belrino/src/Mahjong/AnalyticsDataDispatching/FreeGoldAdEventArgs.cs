namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the free gold ad data as the event payload. It is null until AnalyticsFreegoldAdData is set.
	/// </summary>
	public class FreeGoldAdEventArgs : AnalyticsEventArgs
	{
		public FreeGoldAdEventArgs()
		{
		}

		public AnalyticsFreeGoldAdData AnalyticsFreegoldAdData { get; set; }

		public override AnalyticsData EventData
		{
			get { return AnalyticsFreegoldAdData; }
		}
	}
}
