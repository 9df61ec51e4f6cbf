/*
 * Exposes one static flag, ActiveShadow, which starts as true and is shared by all code that reads
 * it.
 */
using UnityEngine;

public class _2DxFX : MonoBehaviour
{
    public static bool ActiveShadow = true;
}
