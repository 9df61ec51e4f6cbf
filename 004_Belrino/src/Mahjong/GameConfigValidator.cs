/*
 * Shows the update popup with the update link, flagged IsUnclearable, when the config loader
 * reports an outdated version. It checks at Start, or else once VersionCheckFinished fires, then
 * destroys itself.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
	public class GameConfigValidator : MonoBehaviour
	{
		private static GameConfigBehaviour GameConfig => DataFramework.Instance.GameConfig;

		private static PopupManager popupManager => PopupManager.Instance;

		private void Start()
		{
			if (GameConfig.ConfigLoader.IsVersionOutdated)
			{
				ShowUpdatePu();
				Destroy(this);
			}
			else
			{
				GameConfig.ConfigLoader.VersionCheckFinished += CheckUpdate;
			}
		}

		private void CheckUpdate(object sender, System.EventArgs e)
		{
			if (GameConfig.ConfigLoader.IsVersionOutdated)
			{
				ShowUpdatePu();
			}
			Destroy(this);
		}

		private void ShowUpdatePu()
		{
			var updateData = new PopupUpdate.UpdatePopupData();
			updateData.URL = GameConfig.ConfigLoader.UpdateLink;
			popupManager.ShowPU(PopupType.Update, OpenFlags.IsUnclearable, updateData);
		}

		private void OnDestroy()
		{
			// Unsubscribes only while DataFramework still exists, because GameConfig is reached
			// through its instance.
			if (!DataFramework.IsNull)
			{
				GameConfig.ConfigLoader.VersionCheckFinished -= CheckUpdate;
			}
		}
	}
}
