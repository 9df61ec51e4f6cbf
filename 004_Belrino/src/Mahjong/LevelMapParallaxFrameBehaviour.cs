/*
 * Each time it is enabled, waits for the frame end so the parent's layout has settled. It then
 * stretches its own RectTransform to the parent's height, divided by its own x scale. Finally it
 * tiles the side textures and sizes the side meshes to a whole number of 500-unit tiles covering
 * that height minus 1000.
 */
#region Using Statements
using System.Collections;
using UnityEngine;
using UnityEngine.Assertions;
#endregion

namespace Belrino.Mahjong
{
	public class LevelMapParallaxFrameBehaviour : MonoBehaviour
	{
		#region Constants
		/// <summary>
		/// Height in units covered by one repeat of the side texture.
		/// </summary>
		private static readonly float SideTileHeight = 500;
		/// <summary>
		/// Part of the map height left out of the side strips.
		/// </summary>
		private static readonly float SideHightOffset = 1000;
		#endregion

		#region Serialized Variables
		#pragma warning disable 0649
		[SerializeField]
		private MeshRenderer leftSide;
		[SerializeField]
		private MeshRenderer rightSide;
		#pragma warning restore 0649
		#endregion

		private void OnEnable()
		{
			StartCoroutine(InitParallax());
		}

		private IEnumerator InitParallax()
		{
			yield return new WaitForEndOfFrame();

			//resize scroll rect
			var mapHeight = (transform.parent as RectTransform).sizeDelta.y / transform.localScale.x;
			var oldWidth = (transform as RectTransform).sizeDelta.x;
			(transform as RectTransform).sizeDelta = new Vector2(oldWidth, mapHeight);

			//adjust texture uvs
			var sideHeight = mapHeight - SideHightOffset;
			// Rounds up so the sides cover at least sideHeight. For example, mapHeight 3100 gives
			// sideHeight 2100, then 4.2 rounds to 5 tiles, so the meshes become 2500 tall.
			var tileCount = Mathf.Ceil(sideHeight / SideTileHeight);
			// Reading .material gives each renderer its own material instance, so the tiling
			// applies to that renderer only.
			leftSide.material.mainTextureScale = new Vector2(1, tileCount);
			rightSide.material.mainTextureScale = new Vector2(1, tileCount);

			//adjust mesh scale
			var oldScale = leftSide.transform.localScale;
			var newScale = new Vector3(oldScale.x, tileCount * SideTileHeight, oldScale.z);
			leftSide.transform.localScale = newScale;
			rightSide.transform.localScale = newScale;
		}

		private void Awake()
		{
			Assert.IsTrue(leftSide != null, "leftSide != null");
			Assert.IsTrue(rightSide != null, "rightSide != null");
		}
	}
}
