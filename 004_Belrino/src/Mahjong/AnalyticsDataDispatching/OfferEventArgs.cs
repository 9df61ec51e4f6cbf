namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the offer data as the event payload. It is null until OfferData is set.
	/// </summary>
	public class OfferEventArgs : AnalyticsEventArgs
	{
		public OfferEventArgs()
		{
		}

		public AnalyticsOfferData OfferData { get; set; }

		public override AnalyticsData EventData
		{
			get { return OfferData; }
		}
	}
}
