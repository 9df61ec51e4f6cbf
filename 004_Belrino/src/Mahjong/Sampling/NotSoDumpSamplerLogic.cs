/*
 * Chooses the next move for automated play in a fixed order: a match on a useful tile, then any
 * match, then a useful bomb, then any bomb, returning the first that exists. A tile counts as
 * useful when HasNeighbour is true for the combined left, right and lower-layer flags. Matches
 * come from the shared PlayMatch helper, and bombs are drawn at random from the candidates.
 */
using Belrino.Extension;

using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong.Sampling
{
	public class NotSoDumpSamplerLogic : SamplerLogic
	{
		public NotSoDumpSamplerLogic()
		{

		}

		public override SelectResult Select(GameModel model)
		{
			Assert.IsTrue(model != null, "model != null");

			var result = PlayUsefulMatch(model);

			if(result != null)
			{
				return result;
			}

			result = PlayAnyMatch(model);

			if(result != null)
			{
				return result;
			}

			result = PlayUsefulBomb(model);

			if(result != null)
			{
				return result;
			}

			result = PlayAnyBomb(model);

			if(result != null)
			{
				return result;
			}

			// Reached only when no playable tile yields a match and no playable bomb exists.
			throw new System.NullReferenceException("No selectable tiles found.");
		}

		static bool IsUseful(TileModel tile)
		{
			Assert.IsTrue(tile != null, "tile != null");

			return tile.HasNeighbour(NeighbourFlags.Left | NeighbourFlags.Right | NeighbourFlags.LowerLayer);
		}

		static SelectResult PlayUsefulMatch(GameModel model)
		{
			IEnumerable<MatchableTileModel> matchable = model.PlayableTiles.OfType<MatchableTileModel>().Where(IsUseful);

			return PlayMatch(matchable, model);
		}

		static SelectResult PlayAnyMatch(GameModel model)
		{
			IEnumerable<MatchableTileModel> matchable = model.PlayableTiles.OfType<MatchableTileModel>();

			return PlayMatch(matchable, model);
		}

		static SelectResult PlayUsefulBomb(GameModel model)
		{
			var bombs = model.PlayableTiles.
				OfType<SpecialTileModel>().
				Where(t => t.SpecialType == SpecialType.Bomb && IsUseful(t)).
				ToList();

			// An empty candidate list yields null, so Select moves on to the next rule.
			var bomb = bombs.Any() ? bombs.Random() : null;

			return bomb != null ? new SelectResult(bomb) : null;
		}

		static SelectResult PlayAnyBomb(GameModel model)
		{
			var bombs = model.PlayableTiles.
				OfType<SpecialTileModel>().
				Where(t => t.SpecialType == SpecialType.Bomb).
				ToList();

			// Same as the useful-bomb rule but without the neighbour filter, so any playable bomb
			// qualifies.
			var bomb = bombs.Any() ? bombs.Random() : null;

			return bomb != null ? new SelectResult(bomb) : null;
		}
	}
}
