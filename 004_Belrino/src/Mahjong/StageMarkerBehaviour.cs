/*
 * Marks a position in the editor by drawing a scalable StageMarker.png gizmo icon there.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
	public class StageMarkerBehaviour : MonoBehaviour
	{
		private void Start()
		{
		}

		private void Update()
		{
		}

		private void OnDrawGizmos()
		{
			Gizmos.DrawIcon(transform.position,
				"StageMarker.png",
				allowScaling: true);
		}
	}
}
