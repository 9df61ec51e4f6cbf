// Stand-in for the 2DxFX sprite effects the game drives (_2dxFX_NewTeleportation2, _2dxFX_Shiny_Reflect): holders of their settings; nothing is rendered.
using UnityEngine;

public class _2dxFX_NewTeleportation2 : MonoBehaviour
{
    public float _Fade;
}

public class _2dxFX_Shiny_Reflect : MonoBehaviour
{
    public float Light;
}
