/*
 * Stretches a quad along x while cropping its material's texture to stay centred.
 */
using UnityEngine;


namespace Belrino.Mahjong
{
	public class LvlBgQuad : MonoBehaviour
	{
		[SerializeField]
		private MeshRenderer mRenderer = null;

		public MeshRenderer Renderer { get { return mRenderer; } }

		public float Width
		{
			set
			{
				// This holds the new-to-old scale ratio. Going from scale 2 to 1 gives 0.5, so
				// offset 0.25 shows the texture's middle half.
				float previousWidth = value / transform.localScale.x;
				transform.localScale = new Vector3(value, transform.localScale.y, transform.localScale.z);

				float offset = (1 - previousWidth) / 2;

				Material mat = mRenderer.material;
				mat.mainTextureScale = new Vector2(previousWidth, 1);
				mat.mainTextureOffset = new Vector2(offset, 0);
			}
		}
	}

}
