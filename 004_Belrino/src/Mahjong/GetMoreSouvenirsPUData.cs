/*
 * Popup data that carries a single CollectableData entry to its popup.
 */
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class GetMoreSouvenirsPUData : PopupBase.PopupDataBase
	{
		public CollectableData colData;
	}
}
