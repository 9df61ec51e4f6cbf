/*
 * Asks Unity for a 60 fps target frame rate when the object starts.
 */
using UnityEngine;



public class UnitySettings : MonoBehaviour
{
    void Start()
    {
        Application.targetFrameRate = 60;
    }
}
