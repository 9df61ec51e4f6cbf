/*
 * Shows the tournament status: header, optional description, league badges and, while a
 * leaderboard is running, the player's score, rank and rank badge. Setting Description switches
 * between two background heights and shows or hides the description text. Setting RefreshAction
 * shows the refresh button, whose press invokes it.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class TournamentStatusBox : MonoBehaviour
    {
        public string HeaderText { set { headerText.text = value; } }

        public Button HelpButton { get { return helpButton; } }

        public string Description
        {
            set
            {
                // Any non-empty text turns description mode on; null or empty turns it off and
                // hides the text.
                descriptionMode = !string.IsNullOrEmpty(value);
                UpdateLayout();
                description.text = value;
            }
        }

        public bool ShowEmptyStar { set { emptyStarRenderer.enabled = value; } }

        public System.Action RefreshAction
        {
            get { return refreshAction; }
            set
            {
                refreshAction = value;
                // Assigning the action also shows the refresh button.
                refreshGo.SetActive(true);
            }
        }

        private void Awake()
        {
            Assert.IsTrue(badges != null);
            Assert.IsTrue(rankBadge != null);
            Assert.IsTrue(rankText != null);
            Assert.IsTrue(scoreText != null);
            Assert.IsTrue(headerText != null);
            Assert.IsTrue(description != null);
            Assert.IsTrue(helpButton != null);
            Assert.IsTrue(rankingContainerGo != null);
            Assert.IsTrue(helpGo != null);
            Assert.IsTrue(refreshGo != null);
            Assert.IsTrue(bgRenderer != null);

            // Applies the layout once with description mode off, so the box starts at normal
            // height with the description hidden.
            UpdateLayout();
        }

        private void UpdateLayout()
        {
            bgRenderer.size = new Vector2(bgRenderer.size.x, descriptionMode ? SizeYDescriptionMode : SizeYNormal);
            description.enabled = descriptionMode;
        }

        public void SetRankInformation(LeagueClass league, int score, int rank, bool showRays = false, int preLeague = -1)
        {            
            // Ranking shows only while the leaderboard is running with a live or cached score, the
            // league is not negative and the score is above zero.
            bool showRanking = (DataFramework.Instance.Leaderboard.State == LeaderboardState.RunningWithScore || DataFramework.Instance.Leaderboard.State == LeaderboardState.RunningCachedScore) && league >= 0 && score > 0;              
            rankingContainerGo.SetActive(showRanking);
			// The rank badge object is active for any rank from 0 up, but is initialised only for
			// ranks above 0.
			rankBadge.gameObject.SetActive(rank >= 0);
            if (showRanking)
            {
                // Rank badge
				if(rank > 0)
					rankBadge.Init(preLeague >= 0 ? (LeagueClass) preLeague : league, rank);

                // Rank text
                scoreText.text = score.ToString();
                // A rank of 7 renders as a smaller # followed by 7.
                rankText.text = "<size=70%>#</size>" + rank.ToString();
            }

            // Badges are set even when the ranking part is hidden.
            badges.Init((int) league, showRays, preLeague);
        }

        public void OnHelpPressed() { PopupManager.Instance.ShowPU(PopupType.LeaderboardHelp, OpenFlags.None, null); }

        public void OnRefreshPressed()
        {
            // Requires RefreshAction to have been set first.
            Assert.IsTrue(RefreshAction != null);
            RefreshAction();
        }

        [SerializeField]
        private TournamentBadges badges;

        [SerializeField]
        private LeagueBadge rankBadge;

        [SerializeField]
        private TMP_Text rankText;

        [SerializeField]
        private TMP_Text scoreText;

        [SerializeField]
        private TMP_Text headerText;

        [SerializeField]
        private TMP_Text description;

        [SerializeField]
        private Button helpButton;

        [SerializeField]
        private GameObject rankingContainerGo;

        [SerializeField]
        private GameObject helpGo;

        [SerializeField]
        private GameObject refreshGo;

        [SerializeField]
        private SpriteRenderer bgRenderer;

        [SerializeField]
        private SpriteRenderer emptyStarRenderer;

        private System.Action refreshAction;

        bool descriptionMode;

        /// <summary>
        /// Background heights for normal and description mode.
        /// </summary>
        private static readonly float SizeYNormal = 2.92f;
        private static readonly float SizeYDescriptionMode = 3.81f;
    }
}
