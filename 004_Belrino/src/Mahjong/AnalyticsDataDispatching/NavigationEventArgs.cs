namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the navigation data as the event payload. It is null until NavigationData is set.
	/// </summary>
	public class NavigationEventArgs : AnalyticsEventArgs
	{
		public NavigationEventArgs()
		{
		}

		public AnalyticsNavigationData NavigationData { get; set; }

		public override AnalyticsData EventData
		{
			get { return NavigationData; }
		}
	}
}
