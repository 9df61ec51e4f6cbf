/*
 * A ScriptableObject that only holds editor-assigned prefab, shader and material references as
 * public fields, with no logic, so code holding an instance reads them straight from it.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
	public class GenerationAssets : ScriptableObject
	{
		#region Serialized Variables
		#pragma warning disable 0649
		[SerializeField]
		public Landmark landmarkPrefab;
		[SerializeField]
		public GameObject levelMapBgQuad;
		[SerializeField]
		public Shader bgQuadUpperLayersShader;
		[SerializeField]
		public GameObject levelMapButtonPrefab;
		[SerializeField]
		public GameObject worldMapButtonPrefab;
		[SerializeField]
		public Material spriteColorMaterial;
		[SerializeField]
		public Material spriteNoColorMaterial;
		#pragma warning restore 0649
		#endregion
	}
}
