/*
 * Drives the leaderboard widget, which shows the player's rank, red-star score and remaining time,
 * or a locked panel naming the level needed to take part. Awake subscribes to progress and ranking
 * events and fills the texts at once, and OnDestroy unsubscribes. Update refreshes visibility and
 * the countdown once per second. When the widget is hidden it triggers a gifting fetch that waits
 * on the game config, and when the lock is lifted it refreshes the leaderboard.
 */
using System;
using I2.Loc;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class LeaderboardUI : MonoBehaviour
    {

        private static LeaderboardBehaviour Leaderboard
        {
            get { return DataFramework.Instance.Leaderboard; }
        }

        private static UserDataBehaviour UserData
        {
            get { return DataFramework.Instance.UserData; }
        }

        private static readonly String DayShort = "day_short";
        private static readonly float TimeBetweenUpdates = 1f;

        [SerializeField] private GameObject uiGO;
        [SerializeField] private GameObject lockedGo;
        [SerializeField] private Text rankText;
        [SerializeField] private Text lockedText;
        [SerializeField] private Text scoreText;
        [SerializeField] private Text timeLeftText;

        /// <summary>
        /// Counts down from one second, and Update refreshes the content each time it reaches zero.
        /// </summary>
        private float timeUntilUpdate = TimeBetweenUpdates;
        private string dayTag;

        public void OnLeaderboardButtonClicked()
        {
            Leaderboard.UpdateLeaderboard();
            PopupManager.Instance.ShowPU(PopupType.Leaderboard);
        }

        private void Awake()
        {
            Assert.IsTrue(uiGO != null, "uiGO != null");
            Assert.IsTrue(rankText != null, "rankText != null");
            Assert.IsTrue(scoreText != null, "scoreText != null");
            Assert.IsTrue(timeLeftText != null, "timeLeftText != null");
            Assert.IsTrue(lockedGo != null, "lockedGo != null");
            Assert.IsTrue(lockedText != null, "lockedText != null");
            
            dayTag = ScriptLocalization.Get(DayShort);

            // Removing first ensures each handler is registered at most once on these events.
            UserData.ProgressChanged -= OnProgressChanged;
            UserData.ProgressChanged += OnProgressChanged;

            Leaderboard.RankingChanged -= OnRankingChanged;
            Leaderboard.RankingChanged += OnRankingChanged;

            // Ranking is drawn here only when leaderboard data already exists; otherwise the
            // RankingChanged event fills it later.
            if (Leaderboard.HasLeaederboardInformation)
            {
                OnRankingChanged(Leaderboard.CurrentLeaderboard);
            }

            OnProgressChanged(null);
        }

        private void OnDestroy()
        {
            // Avoids touching the framework's behaviours once the DataFramework no longer exists.
            if (!DataFramework.IsNull)
            {
                UserData.ProgressChanged -= OnProgressChanged;
                Leaderboard.RankingChanged -= OnRankingChanged;
            }
        }

        private void OnProgressChanged(System.Collections.Generic.Dictionary<string, string> dict)
        {
            scoreText.text = UserData.Progress.RedStarCount().ToString();
        }

        private void OnRankingChanged(LeaderboardBehaviour.LeaderboardRanking ranking)
        {
            UpdateContent();
            int r = Leaderboard.CurrentLeaderboard.ownRank;
            // ownRank is zero-based, with -1 meaning no rank: 0 shows "#1", 4 shows "#5" and -1
            // shows "--".
            rankText.text = r == -1 ? "--" : string.Format("#{0}", r + 1);
        }

        private void Update()
        {
            timeUntilUpdate -= Time.deltaTime;
            if (timeUntilUpdate <= 0)
            {
                // Adding the interval instead of resetting keeps a one-second cadence when a frame
                // overshoots, e.g. -0.02 becomes 0.98.
                timeUntilUpdate += TimeBetweenUpdates;
                UpdateContent();
            }
        }

        public void UpdateContent()
        {
            // Visibility before this refresh is recorded so the checks at the end react only to
            // transitions.
            bool previousUIState = uiGO.activeSelf;

            uiGO.SetActive(Leaderboard.CanParticipate);

            bool previousLockedState = lockedGo.activeSelf;
            lockedGo.SetActive(Leaderboard.ShowLock);
            if (Leaderboard.ShowLock)
            {
                lockedText.text = string.Format(ScriptLocalization.Get("leaderboard_lockLevel"), Leaderboard.MinLevelNumber);
            }

            if (Leaderboard.CanParticipate)
            {
                var timeRemaining = Leaderboard.RemainingTimeSpan;
                // Days are not padded: 1 day, 2 h, 3 min and 4 s shows "1" + dayTag + " 02:03:04".
                timeLeftText.text = timeRemaining.Days + dayTag + " " + 
                     timeRemaining.Hours.ToString("00") + ":" +
                     timeRemaining.Minutes.ToString("00") + ":" + 
                     timeRemaining.Seconds.ToString("00");
            }

            // When the widget has just been hidden, gift requests are fetched, but only after the
            // game configuration loads successfully.
            if (previousUIState && !uiGO.activeSelf)
            {
                DataFramework.Instance.GameConfig.ConfigLoader.TryToGetConfiguration(succeeded =>
                {
                    if (succeeded)
                    {
                        DataFramework.Instance.FBHandler.Gifting.FetchAllRequest();
                    }
                }
                );
            }

            // When the lock has just been lifted and participation is allowed, the leaderboard is
            // refreshed.
            if (previousLockedState && !lockedGo.activeSelf && Leaderboard.CanParticipate)
            {
                Leaderboard.UpdateLeaderboard();
            }
        }
    }
}
