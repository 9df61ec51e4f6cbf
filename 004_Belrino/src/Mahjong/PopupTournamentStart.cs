namespace Belrino.Mahjong
{
    /// <summary>
    /// Announces a new tournament; the leaderboard notes it as seen when it opens.
    /// </summary>
    public class PopupTournamentStart : PopupBase
    {
    }
}
