// Stand-in for UnityEngine.UI.BaseMeshEffect / Shadow / Outline / VertexHelper / UIVertex: mesh effects over a vertex list; nothing is drawn.
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
    }

    /// <summary>Holds the triangle list of a UI mesh.</summary>
    public class VertexHelper
    {
        readonly List<UIVertex> _vertices = new List<UIVertex>();

        public void Clear() { _vertices.Clear(); }
        /// <summary>Fills the list with the mesh's triangles, three vertices each.</summary>
        public void GetUIVertexStream(List<UIVertex> stream) { stream.Clear(); stream.AddRange(_vertices); }
        public void AddUIVertexTriangleStream(List<UIVertex> verts) { _vertices.AddRange(verts); }
    }

    public abstract class BaseMeshEffect : UIBehaviour
    {
        Graphic _graphic;

        /// <summary>The Graphic beside this effect.</summary>
        protected Graphic graphic { get { return _graphic ?? (_graphic = GetComponent<Graphic>()); } }

        public abstract void ModifyMesh(VertexHelper vh);
    }

    public class Shadow : BaseMeshEffect
    {
        public Color effectColor { get; set; } = new Color(0f, 0f, 0f, 0.5f);
        public Vector2 effectDistance { get; set; } = new Vector2(1f, -1f);

        /// <summary>
        /// For each vertex in [start, end): appends an unchanged copy at the end of the list, then moves the vertex
        /// by (x, y) and gives it the shadow colour, its alpha scaled by the vertex's own.
        /// </summary>
        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                UIVertex vertex = verts[i];
                verts.Add(vertex);
                vertex.position = new Vector3(vertex.position.x + x, vertex.position.y + y, vertex.position.z);
                Color32 shade = color;
                shade.a = (byte)(shade.a * verts[i].color.a / 255);
                vertex.color = shade;
                verts[i] = vertex;
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive()) return;
            List<UIVertex> verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            ApplyShadowZeroAlloc(verts, effectColor, 0, verts.Count, effectDistance.x, effectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }

    public class Outline : Shadow { }
}
