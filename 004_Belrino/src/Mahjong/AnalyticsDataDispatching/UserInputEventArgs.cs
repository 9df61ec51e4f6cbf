namespace Belrino.Mahjong.AnalyticsDataDispatching
{
	/// <summary>
	/// Sends the user input data as the event payload. It is null until UserInputData is set.
	/// </summary>
	public class UserInputEventArgs : AnalyticsEventArgs
	{
		public UserInputEventArgs()
		{
		}

		public AnalyticsUserInputData UserInputData { get; set; }

		public override AnalyticsData EventData
		{
			get { return UserInputData; }
		}
	}
}
