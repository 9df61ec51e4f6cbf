// Stand-in for UnityEngine.Renderer / SpriteRenderer / MeshRenderer / ParticleSystemRenderer: plain holders of what is drawn; nothing is.
namespace UnityEngine
{
    public class Renderer : Component
    {
        Material _material;
        readonly MaterialPropertyBlock _block = new MaterialPropertyBlock();

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        /// <summary>The instance of this renderer (made on first read, as in Unity).</summary>
        public Material material { get { return _material ?? (_material = new Material((Shader)null)); } set { _material = value; } }
        /// <summary>A box of the transform's position and scale (one unit square per scale unit).</summary>
        public Bounds bounds { get { return new Bounds(transform.position, transform.lossyScale); } }
        /// <summary>Keeps a copy of the block's values.</summary>
        public void SetPropertyBlock(MaterialPropertyBlock properties) { _block.CopyFrom(properties); }
        /// <summary>Fills dest with the values set last.</summary>
        public void GetPropertyBlock(MaterialPropertyBlock dest) { dest.CopyFrom(_block); }
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public Vector2 size { get; set; } = Vector2.one;
    }

    public sealed class MeshRenderer : Renderer { }

    public sealed class ParticleSystemRenderer : Renderer { }
}
