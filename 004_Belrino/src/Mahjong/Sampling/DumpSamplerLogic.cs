/*
 * Chooses the AI's next move from the model's playable tiles. It tries, in order: a random special
 * tile on a coin flip, then the matchable tiles, then any special tile. It throws when none of
 * these yields a selection.
 */
using System;
using System.Linq;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong.Sampling
{
	public class DumpSamplerLogic : SamplerLogic
	{
		public override SelectResult Select(GameModel model)
		{
			return Pick(model);
		}

		public static SelectResult Pick(GameModel model)
		{
			Assert.IsTrue(model != null, "model != null");

			var result = PlaySpecial(model, 0.5f);
			if (result != null) return result;

			var tiles = model.PlayableTiles.OfType<MatchableTileModel>();
			result = PlayMatch(tiles, model);
			if (result != null) return result;

			// UnityEngine.Random.value lies in [0,1], so a probability of 1.0 always passes and
			// any remaining special tile is taken.
			result = PlaySpecial(model, 1.0f);
			if (result != null) return result;

			throw new Exception("No selectable tiles found.");
		}

		private static SelectResult PlaySpecial(GameModel model, float probability)
		{
			if (UnityEngine.Random.value <= probability)
			{
				var special = GetRandomSpecial(model.PlayableTiles);
				if (special != null) return new SelectResult(special);
			}

			return null;
		}

		private static SpecialTileModel GetRandomSpecial(System.Collections.IEnumerable playableTiles)
		{
			var specials = playableTiles.OfType<SpecialTileModel>().ToList();
			// Returns null rather than failing when there are no specials, so that Pick falls
			// through to its next step.
			return specials.Any() ? specials.Random() : null;
		}
	}
}
