namespace Belrino.Mahjong
{
	/// <summary>
	/// Group of a reward icon: currencies and power-ups fly to their counters.
	/// </summary>
	public enum IconGroupType
	{
		Currency,
		Powerup
	}
}
