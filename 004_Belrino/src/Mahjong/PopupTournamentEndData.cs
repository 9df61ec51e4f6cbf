namespace Belrino.Mahjong
{
    /// <summary>
    /// Data for the tournament end popup: whether it mentions the gift that was won.
    /// </summary>
    public class PopupTournamentEndData : PopupBase.PopupDataBase
    {
        public bool showGiftText;
    }
}
