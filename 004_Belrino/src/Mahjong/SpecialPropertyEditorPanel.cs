/*
 * Declares an empty MonoBehaviour with no fields or methods.
 */
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class SpecialPropertyEditorPanel : MonoBehaviour
	{

	}
}
