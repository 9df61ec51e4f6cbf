using System.Collections;
using UnityEngine;

namespace Belrino.Mahjong
{
    // Workaround as safe area is not supported (for maps -> only vertical cutout exists)
    public class MapSafeAreaAdjuster : MonoBehaviour
    {
        private IEnumerator Start()
        {
            // Waits one frame before reading CanvasScalerInitializer.ScaleFactor.
            yield return null;

            float dif = 1f - CanvasScalerInitializer.ScaleFactor;
            // Only a scale factor below 1 insets the page by 22 units at top and bottom.
            if (dif > 0)
            {
                float scaledOffset = 22f;
                var rt = transform as RectTransform;
                rt.offsetMin = new Vector2(0, scaledOffset);
                rt.offsetMax = new Vector2(0, -scaledOffset);
            }
        }
    }
}
