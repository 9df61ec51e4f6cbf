/*
 * Result of a bomb special: the matches it produced and whether its ray effect was shown.
 */
using System.Collections.Generic;

namespace Belrino.Mahjong
{
    public class BombSpecialResult : SpecialResult
    {
        public BombSpecialResult() : base()
        {
        }

        public List<MatchResult> MatchResults { get; set; }
        public bool RayEffectShown { get; set; }

    }
}
