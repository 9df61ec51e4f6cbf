namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the AppsFlyer conversion data as the event payload. It is null until AppsFlyerConversionData is set.
	/// </summary>
	public class AppsFlyerConversionDataEventArgs : AnalyticsEventArgs
	{
		public AppsFlyerConversionDataEventArgs()
		{
		}

		public AppsFlyerConversionData AppsFlyerConversionData { get; set; }

		public override AnalyticsData EventData
		{
			get { return AppsFlyerConversionData; }
		}
	}
}
