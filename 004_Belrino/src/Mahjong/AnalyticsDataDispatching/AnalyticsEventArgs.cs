namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Payload of every analytics event: the player's inventory, progress and other data plus the
	/// version data, all filled by the dispatcher when the event is created. Subclasses return
	/// their own data as EventData; this base class sends an empty record.
	/// </summary>
	public class AnalyticsEventArgs
	{
		public AnalyticsEventArgs()
		{
		}

		public AnalyticsPlayerInventoryData PlayerInventoryData { get; set; }

		public AnalyticsPlayerProgressData PlayerProgressData { get; set; }

		public AnalyticsPlayerOtherData PlayerOtherData { get; set; }

		public AnalyticsVersionData VersionData { get; set; }

		public virtual AnalyticsData EventData
		{
			get { return new AnalyticsData(); }
		}
	}
}
