namespace Belrino.Mahjong
{
	/// <summary>
	/// Data for the pause popup: the paused game.
	/// </summary>
	public class PausePUData : PopupBase.PopupDataBase
	{
		public GameController gameController;
	}
}
