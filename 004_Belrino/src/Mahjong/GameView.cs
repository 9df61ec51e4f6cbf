using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// The board's root in the game scene. It lays the tile grid out around its centre, scaled to
	/// fit, and gives each tile its local position: a grid step is half a tile, each layer shifts
	/// by the tile set's depth offset.
	/// </summary>
	public class GameView : MonoBehaviour
	{
		[SerializeField] private Vector2 gridStep = new Vector2(0.5f, 0.65f);
		[SerializeField] private float maxBoardWidth = 10f;

		private Vector3 depthOffset;
		private Vector2 center;

		/// <summary>
		/// Scale of the board, so effects can turn tile sizes into world units.
		/// </summary>
		public static float Scale { get; private set; }

		/// <summary>
		/// Centres the board on the tiles and scales it down when it is wider than maxBoardWidth.
		/// </summary>
		public void Layout(IEnumerable<TileBounds> bounds, Vector3 layerOffset)
		{
			var all = bounds.ToList();
			Assert.IsTrue(all.Count > 0, "all.Count > 0");
			depthOffset = layerOffset;
			float minX = all.Min(b => b.Position.X), maxX = all.Max(b => b.RightX);
			float minY = all.Min(b => b.Position.Y), maxY = all.Max(b => b.BottomY);
			center = new Vector2((minX + maxX) / 2f, (minY + maxY) / 2f);
			float width = (maxX - minX) * gridStep.x;
			Scale = width > maxBoardWidth ? maxBoardWidth / width : 1f;
			transform.localScale = Vector3.one * Scale;
		}

		public Vector3 GetLocalPositionForTile(TileView tile)
		{
			Assert.IsTrue(tile != null, "tile != null");
			var bounds = tile.Bounds;
			float x = (bounds.Position.X + bounds.Size.Width / 2f - center.x) * gridStep.x;
			float y = -(bounds.Position.Y + bounds.Size.Height / 2f - center.y) * gridStep.y;
			return new Vector3(x, y, 0) + depthOffset * bounds.Position.Z;
		}

		private void Awake()
		{
			Scale = transform.localScale.x;
		}
	}
}
