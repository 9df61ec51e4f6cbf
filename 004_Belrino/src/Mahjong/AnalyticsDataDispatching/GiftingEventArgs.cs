namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the gifting data as the event payload. It is null until GiftingData is set.
	/// </summary>
	public class GiftingEventArgs : AnalyticsEventArgs
	{
		public GiftingEventArgs()
		{
		}

		public AnalyticsGiftingData GiftingData { get; set; }

		public override AnalyticsData EventData
		{
			get { return GiftingData; }
		}
	}
}
