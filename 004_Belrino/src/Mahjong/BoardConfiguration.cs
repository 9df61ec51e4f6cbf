namespace Belrino.Mahjong
{
    /// <summary>
    /// Board settings sent by the server under "boardConfiguration". The game reads no value
    /// from it yet; it is cached in prefs like the other configurations.
    /// </summary>
    public class BoardConfiguration : BaseConfiguration<BoardConfiguration.BoardConfigurationWrapper>
    {
        public class BoardConfigurationWrapper
        {
        }
    }
}
