namespace Belrino.Mahjong
{
	/// <summary>
	/// Colour of the gift boxes of the gift popup, by what gave them.
	/// </summary>
	public enum GiftColor
	{
		Pink,
		Dog,
		Slots
	}
}
