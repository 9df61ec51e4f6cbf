namespace Belrino.Mahjong
{
	/// <summary>
	/// Where an ad is in its life; NotLoaded is the default, so a new integration caches first.
	/// </summary>
	public enum AdState
	{
		NotLoaded = 0,
		Loading,
		Loaded,
		FailedToLoad,
		Showing,
		Opening,
		Started,
		Rewarded,
		Unknown
	}
}
