/*
 * Mirrors a source camera into a render texture. Every frame, Update copies the source camera's
 * settings onto this object's camera. The source is Camera.main unless one is assigned. The copy
 * then overrides culling mask, target texture and clear flags with serialized values. SetActive
 * turns both the camera and this component on or off, and it resolves the source camera first when
 * turning on.
 */
using UnityEngine;
using UnityEngine.Assertions;
namespace Belrino.Mahjong
{
    [RequireComponent(typeof(Camera))]
    public class RenderTextureEffect : MonoBehaviour
    {
        [SerializeField] Camera originalCamera;
        [SerializeField] LayerMask cullingMask;
        [SerializeField] RenderTexture targetTexture;
        [SerializeField] CameraClearFlags clearFlags;

        Camera cam;
        Camera Cam
        {
            get
            {
                if (cam == null)
                {
                    cam = GetComponent<Camera>();
                }
                return cam;
            }
        }

        public void SetActive(bool value)
        {
            if (value)
            {
                CheckOriginalCamera();
            }

            Cam.enabled = value;
            enabled = value;
        }

        #region Generic flow

        void CheckOriginalCamera()
        {
            if (originalCamera == null)
            {
                originalCamera = Camera.main;
            }
            Assert.IsTrue(originalCamera != null, "originalCamera != null");
        }
        #endregion

        #region MonoBehaviour
        void Awake()
        {
            Assert.IsTrue(targetTexture != null, "targetTexture != null");
        }

        void Update()
        {
            // CopyFrom runs first because it would otherwise overwrite the three overrides below
            // with the source camera's values.
            Cam.CopyFrom(originalCamera);
            Cam.cullingMask = cullingMask;
            Cam.targetTexture = targetTexture;
            Cam.clearFlags = clearFlags;
        }
        #endregion
    }
}
