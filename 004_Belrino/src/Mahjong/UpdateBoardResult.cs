/*
 * Board changes from an update: blocked-state changes and the new game state. It also lists freed
 * teddies, opened and finished trunks, packed luggage, tiles left on a win, and new or retargeted
 * butterfly tiles.
 */
using System.Collections.Generic;

namespace Belrino.Mahjong
{
    public class UpdateBoardResult
    {
        public UpdateBoardResult()
        {
        }

        public List<TileBlockedUpdateResult> TileBlockedUpdateResults { get; set; }
        public GameState GameState { get; set; }
        public List<FreeTeddyResult> FreeTeddyResults { get; set; }
        public List<TrunkResult> OpenedTrunkResults { get; set; }
        public List<TrunkResult> FinishedTrunkResults { get; set; }
        public List<PackedLuggageResult> PackedLuggageResults { get; set; }
        public List<TileModel> TilesLeftOnWin { get; set; }
        public List<MatchableTileModel> NewButterflyTiles { get; set; }
        public List<MatchableTileModel> RetargetButterflyTiles { get; set; }
    }
}
