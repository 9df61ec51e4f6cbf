using UnityEngine;
using UnityEngine.UI;

namespace Mega{
	// Updates its Image's size to match the Image's sprite's size in editor.
	[ExecuteInEditMode]
	[RequireComponent(typeof(Image))]
	public class AutoSizeUpdater : MonoBehaviour {
		/// <summary>
		/// Runs once, including in the editor, then removes itself, leaving the size fixed.
		/// </summary>
		void Awake() {
			float w = GetComponent<Image>().sprite.textureRect.width;
			float h = GetComponent<Image>().sprite.textureRect.height;
			GetComponent<RectTransform>().sizeDelta = new Vector2(w, h);
			DestroyImmediate(this);
		}
	}
}
