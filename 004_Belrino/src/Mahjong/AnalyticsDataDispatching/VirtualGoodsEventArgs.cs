namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the virtual goods data as the event payload. It is null until VirtualGoodsData is set.
	/// </summary>
	public class VirtualGoodsEventArgs : AnalyticsEventArgs
	{
		public VirtualGoodsEventArgs()
		{
		}

		public AnalyticsVirtualProductData VirtualGoodsData { get; set; }

		public override AnalyticsData EventData
		{
			get { return VirtualGoodsData; }
		}
	}
}
