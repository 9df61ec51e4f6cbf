namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the FTUE step data as the event payload. It is null until FTUEStepData is set.
	/// </summary>
	public class FTUEStepEventArgs : AnalyticsEventArgs
	{
		public FTUEStepEventArgs()
		{
		}

		public AnalyticsFTUEStepData FTUEStepData { get; set; }

		public override AnalyticsData EventData
		{
			get { return FTUEStepData; }
		}
	}
}
