/*
 * Clicking the dog opens a notice message popup with the localized dog help text.
 */
using I2.Loc;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class DogScript : MonoBehaviour
	{
		private const string DogHelpLocTag = "pu_dog_help";

		public void OnDogClicked()
		{
			PopupManager.Instance.ShowPU(PopupType.Message, OpenFlags.None,
					new MessageData {messageType = PopupMessageType.Notice, uniqueMessage = ScriptLocalization.Get(DogHelpLocTag)});
		}
	}
}
