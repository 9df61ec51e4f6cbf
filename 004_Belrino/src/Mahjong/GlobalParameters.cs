using UnityEngine;


namespace Belrino.Mahjong
{
    /// <summary>
    /// Contains global reference parameters to be used for resolution
    /// independent calculations.
    /// </summary>
    public static class GlobalParameters
    {
        /// <summary>
        /// Reference heights and widths in pixels. Sizes on screen are derived from these relative
        /// to the actual screen.
        /// </summary>
        public static readonly int LevelBaseHeight = 1600;
        /// <summary>
        /// Level player prefab height.
        /// </summary>
        public static readonly int LevelHeight = 140;
        /// <summary>
        /// Level map background texture width.
        /// </summary>
        public static readonly int LevelMapBgTextureWidth = 512;
        /// <summary>
        /// Level map background texture height.
        /// </summary>
        public static readonly int LevelMapBgTextureHeight = 256;
        /// <summary>
        /// World map height.
        /// </summary>
        public static readonly int WorldHeight = 991;
    }
}
