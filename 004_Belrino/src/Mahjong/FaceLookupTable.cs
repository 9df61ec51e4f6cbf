using System.Collections.Generic;
using System.Linq;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	/// <summary>
	/// The matchable tiles on the board grouped by LookupNumber, so the partners of a tile are found
	/// without walking the whole board.
	/// </summary>
	public class FaceLookupTable
	{
		private readonly Dictionary<int, List<MatchableTileModel>> tilesByNumber = new Dictionary<int, List<MatchableTileModel>>();

		public FaceLookupTable(IEnumerable<MatchableTileModel> tiles)
		{
			foreach (var tile in tiles)
			{
				Add(tile);
			}
		}

		public void Add(MatchableTileModel tile)
		{
			Assert.IsTrue(tile != null, "tile != null");
			List<MatchableTileModel> list;
			if (!tilesByNumber.TryGetValue(tile.LookupNumber, out list))
			{
				list = new List<MatchableTileModel>();
				tilesByNumber.Add(tile.LookupNumber, list);
			}
			list.Add(tile);
		}

		public void Remove(MatchableTileModel tile)
		{
			List<MatchableTileModel> list;
			if (tilesByNumber.TryGetValue(tile.LookupNumber, out list))
			{
				list.Remove(tile);
			}
		}

		/// <summary>
		/// The free tiles that match the given one, itself excluded.
		/// </summary>
		public IEnumerable<MatchableTileModel> PlayableMatchingTiles(MatchableTileModel tile)
		{
			Assert.IsTrue(tile != null, "tile != null");
			List<MatchableTileModel> list;
			if (!tilesByNumber.TryGetValue(tile.LookupNumber, out list))
			{
				return Enumerable.Empty<MatchableTileModel>();
			}
			return list.Where(t => !t.IsBlocked && !t.IsCleared && tile.Matches(t)).ToList();
		}
	}
}
