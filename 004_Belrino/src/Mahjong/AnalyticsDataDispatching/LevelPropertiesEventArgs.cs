namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the level properties data as the event payload. It is null until LevelProperties is set.
	/// </summary>
	public class LevelPropertiesEventArgs : AnalyticsEventArgs
	{
		public LevelPropertiesEventArgs()
		{
		}

		public AnalyticsLevelProperties LevelProperties { get; set; }

		public override AnalyticsData EventData
		{
			get { return LevelProperties; }
		}
	}
}
