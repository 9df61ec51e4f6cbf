/*
 * Reports a touch as over this bottom strip when its screen y is below the rect height times
 * ResolutionHelper.HeightFactor().
 */
using UnityEngine;
using UnityEngine.Assertions.Comparers;


namespace Belrino.Mahjong {
	public class BottomUiPointerDetector : BaseUiPointerDetector {

		public override bool IsUnderPointer(Touch touch) {
			var rectTransform = (RectTransform)transform;

			float height = ResolutionHelper.HeightFactor() * rectTransform.sizeDelta.y;

			return touch.position.y < height;
		}

	}
}
