namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the received item data as the event payload. It is null until ItemData is set.
	/// </summary>
	public class ItemReceivedEventArgs : AnalyticsEventArgs
	{
		public ItemReceivedEventArgs()
		{
		}

		public AnalyticsItemReceivedData ItemData { get; set; }

		public override AnalyticsData EventData
		{
			get { return ItemData; }
		}
	}
}
