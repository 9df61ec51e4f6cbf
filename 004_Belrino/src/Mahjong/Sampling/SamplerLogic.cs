/*
 * Base for automated move-choosing strategies: Select returns the next SelectResult for a
 * GameModel, and PlayMatch lets subclasses pick a random tile together with a random playable
 * partner.
 */
using Belrino.Extension;

using System.Collections.Generic;
using System.Linq;

using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong.Sampling
{
	public abstract class SamplerLogic
	{
		public enum SamplerLogicEnum
		{
			Dump,
			NotSoDump
		}

		public abstract SelectResult Select(GameModel model);

		protected static SelectResult PlayMatch(IEnumerable<MatchableTileModel> tiles, GameModel model)
		{
			// Copies the input so drawing with TakeRandom works on the copy and not on the
			// caller's sequence.
			var tilesToCheck = tiles.ToList();
			var failedNumbers = new List<int>(tilesToCheck.Count());
			while(tilesToCheck.Any())
			{
				var selected = tilesToCheck.TakeRandom();
				if(failedNumbers.Contains(selected.LookupNumber))
				{
					continue;
				}

				// Tiles without a playable match are skipped and drawing continues; the first tile
				// with one is returned with a random partner, and null means no candidate had a
				// match.
				var matchingTiles = model.FaceLookupTable.PlayableMatchingTiles(selected).ToList();

				if(matchingTiles.Count == 0)
				{
					continue;
				}

				var match = matchingTiles.Random();
				failedNumbers.Add(selected.LookupNumber);
				return new SelectResult(new TileDataTuple(selected, match));
			}

			return null;
		}
	}
}
