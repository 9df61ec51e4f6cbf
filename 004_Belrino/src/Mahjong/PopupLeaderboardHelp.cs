namespace Belrino.Mahjong
{
    /// <summary>
    /// Popup that shows information about the leaderboard
    /// </summary>
    public class PopupLeaderboardHelp : PopupBase
    {
        private static LeaderboardBehaviour Leaderboard
        {
            get { return DataFramework.Instance.Leaderboard; }
        }

        /// <summary>
        /// Background dimming for this popup; 0.6 lets the screen behind stay partly visible.
        /// </summary>
        public override float BgAlpha
        {
            get { return 0.6f; }
        }
    }
}
