/*
 * Switches a separate object on and off to follow whether this object's renderer is seen by any
 * camera, hiding it in Awake until the first visibility event.
 */
using UnityEngine;

[RequireComponent(typeof(Renderer))]
public class DisableIfNotVisisble : MonoBehaviour
{
    [SerializeField]
    private GameObject parentGo;

    private void Awake()
    {
        this.parentGo.SetActive(false);
    }

    private void OnBecameInvisible()
    {
        if (this.parentGo != null && this.parentGo.activeSelf)
        {
            this.parentGo.SetActive(false);
        }
    }

    private void OnBecameVisible()
    {
        if (this.parentGo != null && !this.parentGo.activeSelf)
        {
            this.parentGo.SetActive(true);
        }
    }
}
