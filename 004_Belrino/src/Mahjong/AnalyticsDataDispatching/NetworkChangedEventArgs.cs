namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the network data as the event payload. It is null until NetworkData is set.
	/// </summary>
	public class NetworkChangedEventArgs : AnalyticsEventArgs
	{
		public NetworkChangedEventArgs()
		{
		}

		public AnalyticsNetworkData NetworkData { get; set; }

		public override AnalyticsData EventData
		{
			get { return NetworkData; }
		}
	}
}
