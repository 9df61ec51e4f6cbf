namespace Belrino.Mahjong
{
    /// <summary>
    /// A setting for level(map) specific.
    /// </summary>
    public abstract class MapSetting : IndexedSetting
    {
        /// <summary>
        /// The number of stars this level was awarded.
        /// </summary>
        public abstract int StarCount { get; set; }

        /// <summary>
        /// Whether the player can open this map.
        /// </summary>
        public abstract bool Unlocked { get; }
    }
}
