namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the power-up data as the event payload. It is null until PowerUpData is set.
	/// </summary>
	public class PowerUpEventArgs : AnalyticsEventArgs
	{
		public PowerUpEventArgs()
		{
		}

		public AnalyticsPowerUpData PowerUpData { get; set; }

		public override AnalyticsData EventData
		{
			get { return PowerUpData; }
		}
	}
}
