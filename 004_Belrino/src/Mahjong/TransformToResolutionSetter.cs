/*
 * Shifts this object's local position once on Awake through ApplyResulutionOffset.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
	public class TransformToResolutionSetter : MonoBehaviour
	{
		private void Awake()
		{
			transform.localPosition = transform.localPosition.ApplyResulutionOffset();
		}
	}
}
