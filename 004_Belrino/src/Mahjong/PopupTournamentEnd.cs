using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    /// <summary>
    /// The end of the last tournament: the player's final rank, and when asked for, the note that
    /// the won gift waits in the inbox.
    /// </summary>
    public class PopupTournamentEnd : PopupBase
    {
        [SerializeField]
        private TMP_Text rankText;

        [SerializeField]
        private GameObject giftText;

        private void Awake()
        {
            Assert.IsTrue(rankText != null, "rankText != null");
            Assert.IsTrue(giftText != null, "giftText != null");
        }

        protected override void UpdatePopup(PopupDataBase newData)
        {
            Assert.IsTrue(newData is PopupTournamentEndData, "newData is PopupTournamentEndData");

            // The popup opens once the ranking of the ended tournament arrived; ranks count from 0.
            var leaderboard = DataFramework.Instance.Leaderboard;
            rankText.text = leaderboard.HasRankingInformation ? (leaderboard.CurrentLeaderboard.ownRank + 1).ToString() : string.Empty;
            giftText.SetActive(((PopupTournamentEndData)newData).showGiftText);
        }
    }
}
