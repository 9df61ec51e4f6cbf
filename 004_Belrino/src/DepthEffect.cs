using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Gives text depth: copies of the glyphs are stacked behind them, step by step along the effect
/// direction, each step pushed further outwards by the perspective strength.
/// </summary>
[AddComponentMenu("UI/ToJ Effects/Depth Effect", 1)]
[RequireComponent(typeof(Text))]
public class DepthEffect : Shadow
{
	[SerializeField] private Vector2 effectDirectionAndDepth = new Vector2(0, -2);
	[SerializeField] private Vector2 depthPerspectiveStrength = Vector2.zero;
	[SerializeField] private int iterations = 1;
	[SerializeField] private bool onlyInitialCharactersGenerateDepth = true;

	private Text textComponent;

	readonly List<UIVertex> verts = new List<UIVertex>();

	public Vector2 EffectDirectionAndDepth
	{
		get { return effectDirectionAndDepth; }
		set { effectDirectionAndDepth = value; SetDirty(); }
	}

	public Vector2 DepthPerspectiveStrength
	{
		get { return depthPerspectiveStrength; }
		set { depthPerspectiveStrength = value; SetDirty(); }
	}

	public int Iterations
	{
		get { return iterations; }
		set { iterations = value; SetDirty(); }
	}

	/// <summary>
	/// When set, only the text's own glyphs get depth, not the copies other effects added before.
	/// </summary>
	public bool OnlyInitialCharactersGenerateDepth
	{
		get { return onlyInitialCharactersGenerateDepth; }
		set { onlyInitialCharactersGenerateDepth = value; SetDirty(); }
	}

	private Text TextComponent
	{
		get
		{
			if (textComponent == null) {
				textComponent = GetComponent<Text>();
			}
			return textComponent;
		}
	}

	protected DepthEffect() {}

	private void SetDirty()
	{
		// Forces a mesh rebuild so the change shows.
		if (graphic != null) {
			graphic.SetVerticesDirty();
		}
	}

	public override void ModifyMesh(VertexHelper vh)
	{
		if (!this.IsActive() || iterations <= 0 || TextComponent.text.Length == 0)
			return;

		verts.Clear();
		vh.GetUIVertexStream(verts);

		// The glyphs come last in the stream; with the flag only they are copied.
		int glyphCount = onlyInitialCharactersGenerateDepth
			? Mathf.Min(TextComponent.cachedTextGenerator.characterCountVisible * 6, verts.Count)
			: verts.Count;
		List<UIVertex> glyphs = verts.GetRange(verts.Count - glyphCount, glyphCount);

		var depth = new List<UIVertex>();
		// The deepest step is drawn first, so nearer steps cover it.
		for (int i = iterations; i > 0; i--) {
			float step = (float)i / iterations;
			int start = depth.Count;
			depth.AddRange(glyphs);
			for (int v = start; v < depth.Count; v++) {
				UIVertex vertex = depth[v];
				vertex.position = new Vector3(
					vertex.position.x + step * (effectDirectionAndDepth.x + vertex.position.x * depthPerspectiveStrength.x),
					vertex.position.y + step * (effectDirectionAndDepth.y + vertex.position.y * depthPerspectiveStrength.y),
					vertex.position.z);
				Color32 shade = effectColor;
				shade.a = (byte)(shade.a * vertex.color.a / 255);
				vertex.color = shade;
				depth[v] = vertex;
			}
		}

		depth.AddRange(verts);
		vh.Clear();
		vh.AddUIVertexTriangleStream(depth);
	}
}
