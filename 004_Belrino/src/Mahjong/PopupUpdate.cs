using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// Pop up that asks the player to update the game and opens the update link.
	/// </summary>
	public class PopupUpdate : PopupBase
	{
		public class UpdatePopupData : PopupDataBase
		{
			/// <summary>
			/// The address opened when the player accepts the update.
			/// </summary>
			public string URL { get; set; }
		}

		private UpdatePopupData data;

		protected override void UpdatePopup(PopupDataBase newData)
		{
			Assert.IsTrue(newData is UpdatePopupData, "newData is UpdatePopupData");
			data = newData as UpdatePopupData;
		}

		public void OnUpdate()
		{
			URLHelper.OpenURL(data.URL);
		}
	}
}
