namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the dog data as the event payload. It is null until DogData is set.
	/// </summary>
	public class DogEventArgs : AnalyticsEventArgs
	{
		public DogEventArgs()
		{
		}

		public AnalyticsDogData DogData { get; set; }

		public override AnalyticsData EventData
		{
			get { return DogData; }
		}
	}
}
