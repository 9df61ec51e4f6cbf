/*
 * Top bar pointer detector. One frame after Start, when CanvasScalerInitializer.ScaleFactor is
 * below 1, it moves the bar down 22 units and grows its background upward by 22 to fill the gap.
 * IsUnderPointer checks whether a touch falls within the bar's scaled height from the top of the
 * screen.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
  public class TopUiPointerDetector : BaseUiPointerDetector
  {
    [SerializeField]
    private RectTransform bgRect;
    
    
    private IEnumerator Start()
    {
      const float offset = 22;

      yield return null;

      var dif = 1 - CanvasScalerInitializer.ScaleFactor;

      if (dif > 0)
      {
        (transform as RectTransform).anchoredPosition = new Vector2((transform as RectTransform).anchoredPosition.x, -offset);

        bgRect.anchoredPosition = new Vector2(bgRect.anchoredPosition.x, offset);
        bgRect.sizeDelta = new Vector2(bgRect.sizeDelta.x, bgRect.sizeDelta.y + offset);
      }
    }

    public override bool IsUnderPointer(Touch touch)
    {
      var rect = transform as RectTransform;
      var actualHeight = ResolutionHelper.HeightFactor() * rect.sizeDelta.y;

      return touch.position.y > Screen.height - actualHeight;
    }
  }
}
