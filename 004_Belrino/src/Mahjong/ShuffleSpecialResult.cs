/*
 * Result of a shuffle special: the pairs of tile positions it shuffled and a board update result.
 */
using System;
using System.Collections.Generic;

namespace Belrino.Mahjong
{
    public class ShuffleSpecialResult : SpecialResult
    {
        public ShuffleSpecialResult() : base()
        {
        }

        public List<Tuple<TilePosition, TilePosition>> ShuffledPositions { get; set; }
        public UpdateBoardResult UpdateBoardResult { get; set; }
    }
}
