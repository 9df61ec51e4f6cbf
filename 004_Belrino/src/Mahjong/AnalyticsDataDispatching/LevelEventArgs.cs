namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the level data as the event payload. It is null until LevelData is set.
	/// </summary>
	public class LevelEventArgs : AnalyticsEventArgs
	{
		public LevelEventArgs()
		{
		}

		public AnalyticsLevelData LevelData { get; set; }

		public override AnalyticsData EventData
		{
			get { return LevelData; }
		}
	}
}
