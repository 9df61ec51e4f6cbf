/*
 * Shows or hides this object as a notice bubble for the current butterfly event. It is visible
 * only while an event id is set, the event's tile set has assets, the player doesn't own that set
 * and the event hasn't been marked seen. The check reruns on start, on each ButterFlyEventChanged
 * and after MarkAsSeen.
 */
using System.Collections;
using System.Collections.Generic;
using Opencoding.CommandHandlerSystem;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong {
	public class ButterflyBubble : MonoBehaviour {

		[SerializeField]
		private TileSetsAssets assets;

		private static UserDataBehaviour UserData { get { return DataFramework.Instance.UserData; } }
		private static GameConfigBehaviour GameConfig { get { return DataFramework.Instance.GameConfig; } }

		private IEnumerator Start() {
			Assert.IsTrue(assets != null, "assets != null");

			yield return null;

			UserData.ButterFlyEventChanged += OnButterflyEventChanged;

			UpdateBubble();
		}

		private void OnButterflyEventChanged(object sender, System.EventArgs e) {
			UpdateBubble();
		}

		/// <summary>
		/// Records the event as seen only while the bubble is visible. The following UpdateBubble
		/// then hides it, because the last seen id now equals the event id.
		/// </summary>
		public void MarkAsSeen() {
			if (gameObject.activeSelf) {
				UserData.Settings.LastSeenButterflyEventId = UserData.Progress.TileSetEvent.ButterflyEventId;
			}
			UpdateBubble();
		}

		private void UpdateBubble() {

			var show = true;

			var tileSetId = GameConfig.TileSetEventConfiguration.EventWrapper.tileSetID;
			var eventId = UserData.Progress.TileSetEvent.ButterflyEventId;

			show &= eventId >= 0;
			show &= assets.HasTileSet(tileSetId);
			show &= !UserData.Progress.HasTileSet(tileSetId);
			show &= UserData.Settings.LastSeenButterflyEventId != eventId;

			gameObject.SetActive(show);
		}

		private void OnDestroy() {
			if (!DataFramework.IsNull) {
				UserData.ButterFlyEventChanged -= OnButterflyEventChanged;
			}
		}

	}
}
