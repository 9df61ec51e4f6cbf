namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the purchase data as the event payload. It is null until IapData is set.
	/// </summary>
	public class IAPDataEventArgs : AnalyticsEventArgs
	{
		public IAPDataEventArgs()
		{
		}

		public AnalyticsIAPData IapData { get; set; }

		public override AnalyticsData EventData
		{
			get { return IapData; }
		}
	}
}
