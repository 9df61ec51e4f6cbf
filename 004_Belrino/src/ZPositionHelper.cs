/*
 * Each time the object renders, it is placed 0.01 units from its parent toward the camera
 * currently rendering.
 */
using UnityEngine;



public class ZPositionHelper : MonoBehaviour
{
    void OnRenderObject()
    {
        var direction = (Camera.current.transform.position - transform.parent.position).normalized;
        transform.position = transform.parent.position + 0.01f * direction;
    }
}
