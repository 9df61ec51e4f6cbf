namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the share data as the event payload. It is null until ShareData is set.
	/// </summary>
	public class ShareEventArgs : AnalyticsEventArgs
	{
		public ShareEventArgs()
		{
		}

		public AnalyticsShareData ShareData { get; set; }

		public override AnalyticsData EventData
		{
			get { return ShareData; }
		}
	}
}
