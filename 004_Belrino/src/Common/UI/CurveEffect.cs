using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Common.UI
{
	/// <summary>
	/// Bends a UI mesh along a curve: each vertex moves up by the curve's value at its horizontal
	/// place, times the strength.
	/// </summary>
	public class CurveEffect : BaseMeshEffect
	{
		/// <summary>
		/// What the horizontal place is measured across: the mesh itself or the whole rect.
		/// </summary>
		public enum CurveMode
		{
			TextArea,
			FullRect
		}

		public CurveMode curveMode = CurveMode.TextArea;
		public float strength = 1f;
		public AnimationCurve curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, 1f), new Keyframe(1f, 0f));

		readonly List<UIVertex> verts = new List<UIVertex>();

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!this.IsActive())
				return;

			verts.Clear();
			vh.GetUIVertexStream(verts);
			if (verts.Count == 0)
				return;

			float left;
			float right;
			if (curveMode == CurveMode.FullRect) {
				var rect = ((RectTransform)transform).rect;
				left = rect.xMin;
				right = rect.xMax;
			}
			else {
				left = float.MaxValue;
				right = float.MinValue;
				foreach (var vertex in verts) {
					left = Mathf.Min(left, vertex.position.x);
					right = Mathf.Max(right, vertex.position.x);
				}
			}

			float width = Mathf.Max(right - left, 1f);
			for (int i = 0; i < verts.Count; i++) {
				UIVertex vertex = verts[i];
				float t = (vertex.position.x - left) / width;
				vertex.position = new Vector3(vertex.position.x, vertex.position.y + curve.Evaluate(t) * strength, vertex.position.z);
				verts[i] = vertex;
			}

			vh.Clear();
			vh.AddUIVertexTriangleStream(verts);
		}
	}
}
