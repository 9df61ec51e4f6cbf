/*
 * Shrinks the title screen to 90% once in Start when the screen is narrower than the canvas
 * scaler's reference aspect ratio. Awake asserts that the scaler is assigned.
 */
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace AssemblyCSharp
{
  public class TitleScreenResizer : MonoBehaviour
  {
    [SerializeField]
    private CanvasScaler scaler;


    private void Awake()
    {
      Assert.IsTrue(scaler != null, "scaler != null");
    }

    private void Start()
    {
      var targetAspectRatio = scaler.referenceResolution.x / scaler.referenceResolution.y;
      var actualAspectRatio = (float)Screen.width / Screen.height;

      // For example, a 1920x1080 reference gives 1.78 and a 4:3 screen gives 1.33, so the scale is
      // reduced.
      var isTablet = (actualAspectRatio < targetAspectRatio);

      if (isTablet)
      {
        transform.localScale = Vector3.one * 0.9f;
      }
    }
  }
}
