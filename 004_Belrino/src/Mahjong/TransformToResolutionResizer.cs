/*
 * Stretches an object to the screen width on Awake. A RectTransform gets its width from
 * ResolutionHelper and keeps its height. A plain Transform has its x scale multiplied by screen
 * width over BaseWidth, and y and z stay unchanged.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
	public class TransformToResolutionResizer : MonoBehaviour
	{
		private void Awake()
		{
			if (transform is RectTransform == true)
			{
				ScaleRectTransform();
			}
			else
			{
				ScaleTransform();
			}
		}

		private void ScaleTransform()
		{
			var xScale = transform.localScale.x;
			var yScale = transform.localScale.y;

			var screenWidth = ResolutionHelper.GetScreenWidth();
			var scaleFactor = screenWidth / ResolutionHelper.BaseWidth;

			transform.localScale = new Vector3(xScale * scaleFactor, yScale,
				transform.localScale.z);
		}

		private void ScaleRectTransform()
		{
			var rectTransform = transform as RectTransform;
			var yScale = rectTransform.sizeDelta.y;
			var screenWidth = ResolutionHelper.GetScreenWidth(yScale);

			rectTransform.sizeDelta = new Vector2(screenWidth, yScale);
		}
	}
}
