namespace Belrino
{
	/// <summary>
	/// Which Facebook login state a feature needs; Irrelevant means either.
	/// </summary>
	public enum FBConnectStatus
	{
		Irrelevant,
		Connected,
		NotConnected
	}
}
