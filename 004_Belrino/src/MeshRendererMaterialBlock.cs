using UnityEngine;

/// <summary>
/// Sets the colour of a mesh renderer through a material property block, so renderers sharing a
/// material can differ in colour and alpha (faded by SpriteGroup).
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class MeshRendererMaterialBlock : MonoBehaviour
{
	private const string ColorProperty = "_Color";

	[SerializeField] private Color color = Color.white;

	private MaterialPropertyBlock block;

	public Color Color
	{
		get { return color; }
		set
		{
			color = value;
			Apply();
		}
	}

	private void Apply()
	{
		if (block == null) {
			block = new MaterialPropertyBlock();
		}
		block.SetColor(ColorProperty, color);
		GetComponent<MeshRenderer>().SetPropertyBlock(block);
	}

	private void Awake()
	{
		Apply();
	}
}
