/*
 * Maps a viewport rectangle to world space at a given distance from the camera.
 */
using UnityEngine;

namespace Belrino.Extension
{
    public static class CameraExtension
    {
        public static Rect ViewportToWorldRect(this Camera camera, Vector2 min, Vector2 max, float distance)
        {
            Vector3 minPos = camera.ViewportToWorldPoint(new Vector3(min.x, min.y, distance));
            Vector3 maxPos = camera.ViewportToWorldPoint(new Vector3(max.x, max.y, distance));
            // Rect takes the min corner and the size and drops z; a max below min gives a negative
            // size.
            return new Rect(minPos, maxPos - minPos);
        }
    }
}
