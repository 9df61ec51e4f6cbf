/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using UnityEngine.Assertions;
using UnityEngine.EventSystems;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class TilePropertyEditorPanel : MonoBehaviour
	{

	}
}
