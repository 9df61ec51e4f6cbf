/*
 * Popup data carrying PlayPUData and an optional level starter, which is null by default.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
	public class HeartsPuData : PopupBase.PopupDataBase {
		public PlayPUData playPuData;
		public ILevelStartLocation levelStarter = null;
	}
}
