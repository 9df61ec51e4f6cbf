/*
 * Tile view that draws the block sprite, always reports itself blocked, ignores writes to
 * IsBlocked and never shows either shake.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
	public class BlockTileView : TileView
	{
		public override void Init(TileSetData setData, TileModel model)
		{
			base.Init(setData, model);

			this.tileRenderer.sprite = setData.GetSpriteForBlockType();
		}

		public override bool IsBlocked
		{
			get { return true; }
			set { }
		}

		public override bool ShowSmallShake() { return false; }

		public override bool ShowShake() { return false; }
	}
}
