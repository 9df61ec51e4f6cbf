namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the friend invite data as the event payload. It is null until InvitedData is set.
	/// </summary>
	public class FriendInviteEventArgs : AnalyticsEventArgs
	{
		public FriendInviteEventArgs()
		{
		}

		public AnalyticsFriendInviteData InvitedData { get; set; }

		public override AnalyticsData EventData
		{
			get { return InvitedData; }
		}
	}
}
