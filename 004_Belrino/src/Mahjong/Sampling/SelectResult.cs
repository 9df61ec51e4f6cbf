using UnityEngine.Assertions;

namespace Belrino.Mahjong.Sampling
{
	/// <summary>
	/// A Selection Result is the AI's chosen tile or pair of tiles to return in <see cref="SamplerLogic.Select"/>.
	/// <para />
	/// A Select Result can never both a SpecialToTake and a PairToTake.
	/// </summary>
	public class SelectResult
	{
		/// <summary>
		/// The special tile the AI wants to take.
		/// </summary>
		public SpecialTileModel specialToTake;

		/// <summary>
		/// The pair of regular tiles the AI wants to take.
		/// </summary>
		public TileDataTuple pairToTake;

		/// <summary>
		/// This selection result chose a special tile.
		/// </summary>
		public SelectResult(SpecialTileModel special)
		{
			// Each constructor sets exactly one field and leaves the other null, so the non-null
			// field tells which kind of result this is.
			Assert.IsTrue(special != null, "special != null");
			specialToTake = special;
		}

		/// <summary>
		/// This selection result chose a pair of regular tiles.
		/// </summary>
		public SelectResult(TileDataTuple pair)
		{
			// A pair must hold two tiles; null entries are rejected here, before the pair is ever
			// taken.
			Assert.IsTrue(pair != null, "pair != null");
			Assert.IsTrue(pair.Item1 != null, "pair.Item1 != null");
			Assert.IsTrue(pair.Item2 != null, "pair.Item2 != null");
			pairToTake = pair;
		}
	}
}
