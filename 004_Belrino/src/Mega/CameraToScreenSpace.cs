/*
 * On Awake, switches its Canvas to screen space rendered by a camera.
 */
using UnityEngine;
using UnityEngine.Assertions;

namespace Mega{
	[RequireComponent(typeof(Canvas))]
	public class CameraToScreenSpace : MonoBehaviour {
		void Awake(){
			this.GetComponent<Canvas>().renderMode = RenderMode.ScreenSpaceCamera;
		}
	}
}
