namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the tile set data as the event payload. It is null until TileSetData is set.
	/// </summary>
	public class TileSetEventArgs : AnalyticsEventArgs
	{
		public TileSetEventArgs()
		{
		}

		public AnalyticsTileSetData TileSetData { get; set; }

		public override AnalyticsData EventData
		{
			get { return TileSetData; }
		}
	}
}
