using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
	public abstract class MatchableTileModel : TileModel
	{
		protected MatchableTileModel(TileData tileData) : base(tileData) {}

		public ButterflyTileState ButterflyState { get; set; }
		public int LookupNumber { get; protected set; }

		/// <summary>
		/// A tile matches another tile when both have the same LookupNumber.
		/// <para />
		/// Matches has a guarantee only if IsMatchable returns true.
		/// </summary>
		public bool Matches(MatchableTileModel other)
		{
			Assert.IsTrue(other != null, "other != null");
			// A tile never matches itself, so a match always needs two distinct tiles even though
			// their LookupNumbers are equal.
			if (other == this) return false;
			return LookupNumber == other.LookupNumber;
		}
	}
}
