/*
 * After base initialization, replaces the tile sprite with the tile set's golden sprite.
 */
using CommandLibrary;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public class GoldenTileView : TileView
	{
		public override void Init(TileSetData setData, TileModel model)
		{
			base.Init(setData, model);

			tileRenderer.sprite = setData.GetSpriteForGoldenType();
		}
	}
}
