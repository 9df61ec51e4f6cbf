// Stand-in for UnityEngine.Camera / Graphics: an orthographic camera's point mapping over Screen's size; nothing is rendered.
namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged "MainCamera".</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera camera in FindObjectsOfType<Camera>())
                    if (camera.enabled && camera.CompareTag("MainCamera")) return camera;
                return null;
            }
        }
        /// <summary>The camera rendering right now: none, nothing renders here.</summary>
        public static Camera current { get { return null; } }

        public float orthographicSize { get; set; } = 5f;
        public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public int cullingMask { get; set; } = -1;
        /// <summary>Where the camera would render to; null is the screen.</summary>
        public RenderTexture targetTexture { get; set; }

        /// <summary>Takes over every setting of the other camera and its transform's place.</summary>
        public void CopyFrom(Camera other)
        {
            orthographicSize = other.orthographicSize;
            clearFlags = other.clearFlags;
            cullingMask = other.cullingMask;
            targetTexture = other.targetTexture;
            transform.position = other.transform.position;
            transform.rotation = other.transform.rotation;
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3(p.x + (position.x - 0.5f) * 2f * orthographicSize * aspect, p.y + (position.y - 0.5f) * 2f * orthographicSize, p.z + position.z);
        }
        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            return new Vector3((position.x - p.x) / (2f * orthographicSize * aspect) + 0.5f, (position.y - p.y) / (2f * orthographicSize) + 0.5f, position.z - p.z);
        }
    }

    public static class Graphics
    {
        /// <summary>Nothing is drawn.</summary>
        public static void Blit(Texture source, RenderTexture dest, Material mat, int pass) { }
    }
}
