/*
 * Outcome of one tile match: the two matched tiles, butterflies, combo count, score and a board
 * update result.
 */
namespace Belrino.Mahjong
{
    public class MatchResult
    {
        public MatchResult()
        {
        }

        public MatchableTileModel TileA { get; set; }
        public MatchableTileModel TileB { get; set; }

        public int Butterflies { get; set; }

        public ComboCounterResult ComboCount { get; set; }

        public int Score { get; set; }

        public UpdateBoardResult UpdateBoardResult { get; set; }
    }
}
