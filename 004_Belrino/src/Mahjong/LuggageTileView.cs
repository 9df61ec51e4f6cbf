/*
 * Tile view for a luggage tile. It picks its sprite by luggage type. When played, it flies into a
 * target trunk, hands its sprite over, and destroys itself.
 */
using System.Collections.Generic;
using CommandLibrary;
using JetBrains.Annotations;
using UnityEngine;

namespace Belrino.Mahjong
{
	public class LuggageTileView : TileView
	{
		public override void Init(TileSetData setData, TileModel model)
		{
			base.Init(setData, model);
			tileRenderer.sprite = setData.GetSpriteForLuggageType(model.GetTileData().LuggageType);
		}

		/// <summary>
		/// Reads always report blocked. Writes only update the highlight and, when unblocking,
		/// clear the seal sprite.
		/// </summary>
		public override bool IsBlocked
		{
			get { return true; }
			set
			{
				UpdateHighlight(value);
				if (!value)
				{
					envelopeRenderers.seal.sprite = null;
				}
			}
		}

		/// <summary>
		/// Raises the sorting order and plays the sound. The tile grows while moving to the
		/// midpoint over 0.25 s, then shrinks while reaching the trunk over 0.15 s.
		/// </summary>
		public IEnumerator<CommandDelegate> ShowLuggageEffect([NotNull] TrunkTileView targetTrunk)
		{
			var center = (transform.position + targetTrunk.transform.position) / 2;

			yield return Commands.Do(() =>
			{ 
				SortingOrder = 5000;
			});

			yield return Commands.Do(() => AudioController.Instance.PlayAudio(SoundEffectType.TeddyFreed));

			yield return Commands.Parallel(
				Commands.ScaleBy(gameObject, 1.5f, 0.25d, Ease.OutSin()),
				Commands.MoveTo(gameObject, center, 0.25d, Ease.InOutSin())
			);
			yield return Commands.Parallel(
				Commands.ScaleBy(gameObject, 0, 0.15f, Ease.InQuart()),
				Commands.MoveTo(gameObject, targetTrunk.transform.position, 0.15f, Ease.InSin())
			);

			// The sprite is added only after the flight ends, just before the trunk's short
			// squash-and-rebound pulse.
			targetTrunk.AddItem(tileRenderer.sprite);

			yield return Commands.Sequence(
				Commands.ScaleBy(targetTrunk.transform, .9f, .05f, Ease.InOutSin()),
				Commands.ScaleBy(targetTrunk.transform, 1.1f, .01f, Ease.InOutSin()),
				Commands.ScaleBy(targetTrunk.transform, 1.0f, .05f, Ease.InOutSin())
			);

			Destroy(gameObject);
		}
	}
}
