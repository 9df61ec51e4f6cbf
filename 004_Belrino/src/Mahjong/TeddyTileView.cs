/*
 * Tile view for a teddy tile. It shows a normal or big sprite chosen by width. Its release
 * animation wobbles, grows and fades the tile, then reports the release to the FTUE manager.
 */
using System.Collections.Generic;
using CommandLibrary;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class TeddyTileView : TileView
	{
		public override void Init(TileSetData setData, TileModel model)
		{
			base.Init(setData, model);
			tileRenderer.sprite = setData.GetSpriteForTeddyType();	
		}
		
		/// <summary>
		/// Widths above 2 switch to the big teddy sprite: width 3 switches, width 2 keeps the
		/// normal one. Setting a narrower width later does not restore the normal sprite.
		/// </summary>
		public override TileBounds Bounds
        {
			get { return base.Bounds; }
			set
			{
				base.Bounds = value;                
				if (value.Size.Width > 2)
				{
					tileRenderer.sprite = setData.GetSpriteForBigTeddyType();	
				}

			}
		}

        /// <summary>
        /// Four 0.1 s wobble steps turn by -15, +30, -30 and +15 degrees, which sum to zero, while
        /// scaling by 1.1, 1.2, 1.3 and 1.4. A final 0.1 s step fades the renderer and shrinks it
        /// to zero.
        /// </summary>
        public IEnumerator<CommandDelegate> ShowTeddyEffect()
        {
            yield return Commands.Do(() =>
            {
                SortingOrder = 5000;
            });

            yield return Commands.Do(() => AudioController.Instance.PlayAudio(SoundEffectType.TeddyFreed));

            yield return Commands.Parallel(
                Commands.RotateBy(gameObject, Quaternion.Euler(0.0f, 0.0f, -15.0f), 0.10f, Ease.InOutSin(), true),
                Commands.ScaleBy(gameObject, 1.1f, 0.10f, Ease.InOutSin())
            );

            yield return Commands.Parallel(
                Commands.RotateBy(gameObject, Quaternion.Euler(0.0f, 0.0f, 30.0f), 0.10f, Ease.InOutSin(), true),
                Commands.ScaleBy(gameObject, 1.2f, 0.10f, Ease.InOutSin())
            );

            yield return Commands.Parallel(
                Commands.RotateBy(gameObject, Quaternion.Euler(0.0f, 0.0f, -30.0f), 0.10f, Ease.InOutSin(), true),
                Commands.ScaleBy(gameObject, 1.3f, 0.10f, Ease.InOutSin())
            );

            yield return Commands.Parallel(
                Commands.RotateBy(gameObject, Quaternion.Euler(0.0f, 0.0f, 15.0f), 0.10f, Ease.InOutSin(), true),
                Commands.ScaleBy(gameObject, 1.4f, 0.10f, Ease.InOutSin())
            );

            yield return Commands.Parallel(
                Commands.AlphaTo(tileRenderer, 0, 0.10f, Ease.InOutSin()),
                Commands.ScaleTo(gameObject, 0, 0.10f, Ease.InOutSin())
            );

			// The FTUE step fires only after the whole animation, just before the object is
			// destroyed.
			FTUEManager.Instance.StepCurrentFTUE<FTUEBase>(new FTUEBaseData { gameState = FTUEGameState.ReleasedTeddy });
            Destroy(gameObject);
        }
	}
}
