namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the login data as the event payload. It is null until LoginData is set.
	/// </summary>
	public class LoginEventArgs : AnalyticsEventArgs
	{
		public LoginEventArgs()
		{
		}

		public AnalyticsLoginData LoginData { get; set; }

		public override AnalyticsData EventData
		{
			get { return LoginData; }
		}
	}
}
