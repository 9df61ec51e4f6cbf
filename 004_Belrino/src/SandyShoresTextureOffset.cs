/*
 * Scrolls a mesh's main texture by speed units per second, adding to the offset every frame.
 */
using UnityEngine;
using UnityEngine.Assertions;

public class SandyShoresTextureOffset : MonoBehaviour
{
    [SerializeField]
    private MeshRenderer meshRenderer;

    [SerializeField]
    private Vector2 speed;

    private Material material;
    private Vector2 offset;

    private void Awake()
    {
        Assert.IsTrue(meshRenderer != null, "meshRenderer != null");
        // Renderer.material gives this renderer its own material instance, so other renderers that
        // share the material do not scroll.
        material = meshRenderer.material;
    }

    private void Update()
    {
        offset += speed * Time.deltaTime;
        material.SetTextureOffset("_MainTex", offset);
    }
}
