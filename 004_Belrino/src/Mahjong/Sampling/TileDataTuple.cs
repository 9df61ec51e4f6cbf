namespace Belrino.Mahjong.Sampling
{
	/// <summary>
	/// A Tile Data Tuple is a pair of MatchableTile Models.
	/// This is used in the game logic when an AI decides which pair to remove from the stack.
	/// </summary>
	public class TileDataTuple : Tuple<MatchableTileModel, MatchableTileModel>
	{
		/// <summary>
		/// These two tile Models are chosen by the AI, deemed a match, and ready to be removed from the stack.
		/// </summary>
		public TileDataTuple(MatchableTileModel item1, MatchableTileModel item2) : base(item1, item2) { }
	}
}
