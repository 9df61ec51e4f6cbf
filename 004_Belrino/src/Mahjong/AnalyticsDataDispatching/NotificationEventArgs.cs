namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the notification data as the event payload. It is null until NotificationData is set.
	/// </summary>
	public class NotificationEventArgs : AnalyticsEventArgs
	{
		public NotificationEventArgs()
		{
		}

		public AnalyticsNotificationData NotificationData { get; set; }

		public override AnalyticsData EventData
		{
			get { return NotificationData; }
		}
	}
}
