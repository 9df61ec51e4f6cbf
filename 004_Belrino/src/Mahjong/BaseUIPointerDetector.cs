/*
 * Abstract base for UI components that say whether a touch is over them.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
	public abstract class BaseUiPointerDetector : MonoBehaviour
	{
		public abstract bool IsUnderPointer(Touch touch);
	}
}
