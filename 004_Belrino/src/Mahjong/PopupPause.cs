using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Popup over the paused level: resume goes back to the level, quit leaves it. The level's time
	/// runs again once the popup closes.
	/// </summary>
	public class PopupPause : PopupBase
	{
		private PausePUData data;

		protected override void UpdatePopup(PopupDataBase newData)
		{
			Assert.IsTrue(newData is PausePUData, "newData is PausePUData");
			data = (PausePUData)newData;
			OnClose = data.onClose;
		}

		public void OnResume()
		{
			ClosePU(false);
		}

		public void OnQuit()
		{
			var gameController = data.gameController;
			PopupManager.ClosePU(false, gameController.QuitLevel);
		}

		protected override void OnDisable()
		{
			data.gameController.UnfreezeTime();
			base.OnDisable();
		}
	}
}
