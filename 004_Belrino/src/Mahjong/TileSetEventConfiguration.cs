using System.Collections.Generic;
using UnityEngine;

namespace Belrino.Mahjong
{
    /// <summary>
    /// The butterfly event sent by the server: which tile set can be won, how many butterflies it
    /// takes, how long the event runs for a player and the target win chance of the butterfly
    /// level for each butterfly count. Without a configuration the event id is -1 (no event).
    /// </summary>
    public class TileSetEventConfiguration : BaseConfiguration<TileSetEventConfiguration.TilesetEventWrapper>
    {
        public class TilesetEventWrapper
        {
            public int eventID = -1;
            public int tileSetID;
            public int butterflyAmount;
            public GameConfiguration.Duration duration = new GameConfiguration.Duration();
            public List<float> winPropabilities = new List<float>();

            /// <summary>
            /// Counts past the end of the list reuse its last entry; an empty list gives 1.
            /// </summary>
            public float GetWinPropability(int butterflyCount)
            {
                if (winPropabilities == null || winPropabilities.Count == 0)
                {
                    return 1f;
                }

                return winPropabilities[Mathf.Clamp(butterflyCount, 0, winPropabilities.Count - 1)];
            }
        }

        private static readonly TilesetEventWrapper NoEvent = new TilesetEventWrapper();

        public TilesetEventWrapper EventWrapper
        {
            get { return configuration ?? NoEvent; }
        }
    }
}
