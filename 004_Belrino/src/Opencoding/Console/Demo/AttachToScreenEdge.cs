/*
 * On Start, turns the object into a 15-unit-thick strip just outside the left, right or bottom
 * edge of the main camera's orthographic view. The view is taken as centered on the world origin.
 */
using UnityEngine;
namespace Opencoding.Console.Demo
{
	class AttachToScreenEdge : MonoBehaviour
	{
		[SerializeField]
		Edge _edge;

		void Start()
		{
			float thickness = 15f;
			float offset = thickness / 2f;

			Camera cam = Camera.main;
			// orthographicSize is half the view height. For example, a size of 5 and an aspect of
			// 2 give a half width of 10, so a left strip sits at x -17.5 with scale (15, 10, 1).
			float screenHeight = cam.orthographicSize;
			float screenWidth = screenHeight * cam.aspect;

			switch (_edge)
			{
				case Edge.LEFT:
					transform.position = new Vector3(-screenWidth - offset, 0, 0);
					transform.localScale = new Vector3(thickness, screenHeight * 2, 1);
					break;

				case Edge.RIGHT:
					transform.position = new Vector3(screenWidth + offset, 0, 0);
					transform.localScale = new Vector3(thickness, screenHeight * 2, 1);
					break;

				case Edge.BOTTOM:
					transform.position = new Vector3(0, -screenHeight - offset, 0);
					transform.localScale = new Vector3(screenWidth * 2, thickness, 1);
					break;

				default:
					break;
			}

		}

		enum Edge { LEFT, RIGHT, BOTTOM }

	}
}
