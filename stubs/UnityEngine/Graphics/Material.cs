// Stand-in for UnityEngine.Material / Shader / MaterialPropertyBlock: property values kept by name; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> _values = new Dictionary<string, object>();

        /// <summary>A blank material, as the stand-in builds a prefab's reference.</summary>
        Material() { }
        /// <summary>No shader runs here: the material only keeps the values set on it.</summary>
        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; private set; }
        public Color color { get { return Get("_Color", Color.white); } set { _values["_Color"] = value; } }
        /// <summary>The material stands for art: with no texture set it shows a blank 1x1 one.</summary>
        public Texture mainTexture
        {
            get
            {
                Texture texture = Get<Texture>("_MainTex", null);
                if (texture == null) _values["_MainTex"] = texture = new Texture2D(1, 1) { name = name };
                return texture;
            }
            set { _values["_MainTex"] = value; }
        }
        public Vector2 mainTextureOffset { get { return Get("_MainTex_offset", Vector2.zero); } set { SetTextureOffset("_MainTex", value); } }
        public Vector2 mainTextureScale { get { return Get("_MainTex_scale", Vector2.one); } set { _values["_MainTex_scale"] = value; } }

        public void SetFloat(string name, float value) { _values[name] = value; }
        public void SetVector(string name, Vector4 value) { _values[name] = value; }
        public void SetTextureOffset(string name, Vector2 value) { _values[name + "_offset"] = value; }

        T Get<T>(string key, T fallback) { object v; return _values.TryGetValue(key, out v) && v is T ? (T)v : fallback; }
    }

    /// <summary>Per-renderer overrides of material values, by name; a value not set reads as zero.</summary>
    public sealed class MaterialPropertyBlock
    {
        readonly Dictionary<string, Vector4> _vectors = new Dictionary<string, Vector4>();
        public void SetColor(string name, Color value) { _vectors[name] = new Vector4(value.r, value.g, value.b, value.a); }
        public Vector4 GetVector(string name) { Vector4 v; return _vectors.TryGetValue(name, out v) ? v : default(Vector4); }
        internal void CopyFrom(MaterialPropertyBlock other) { _vectors.Clear(); foreach (var p in other._vectors) _vectors[p.Key] = p.Value; }
    }
}
