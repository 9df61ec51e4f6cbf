/*
 * Each frame, scales the object uniformly by its height in the camera view: viewport y 0.335 gives
 * scale 1, and higher positions shrink it.
 */
using UnityEngine;

public class CitySignScaling : MonoBehaviour
{

const float scaleChange = 0.22f;
const float offset = 0.335f;
private Camera mainCamera;

void Update ()
{
if (mainCamera == null)
{
mainCamera = Camera.main;
}
float positionInScreen = mainCamera.WorldToViewportPoint (this.transform.position).y - offset;
float scale = 1 - positionInScreen * scaleChange;
transform.localScale = new Vector2 (scale, scale);
}
}
