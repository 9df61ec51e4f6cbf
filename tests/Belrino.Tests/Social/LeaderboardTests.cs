/*
 * Checks the tournament leaderboard's state against the tournament's start and end dates, the
 * minimum level gate and whether a ranking has been loaded, and the start and end popups shown
 * across two tournaments. Dates are written relative to now through Date, so the outcome does not
 * depend on the day the tests run. ReadState is asserted right after dates change with no engine
 * step, while State is checked after AllowUpdate and a step. GetLeaderboardRanking is answered by
 * a handler registered on AmazonLambdaClient.
 */
using System;
using System.IO;
using System.Text;
using Amazon.Lambda;
using Amazon.Lambda.Model;
using Belrino.Mahjong;
using UnityEngine.StandIn;
using Xunit;

namespace Belrino.Tests.Social
{
    /// <summary>
    /// The tournament leaderboard: its states over the tournament's dates and the ranking the
    /// server answers (GetLeaderboardRanking).
    /// </summary>
    [Collection("Engine")]
    public class LeaderboardTests : IDisposable
    {
        public void Dispose()
        {
            Data.DataFrameworkSetup.Stop();
        }

        /// <summary>
        /// Negative days give dates in the past; the string uses DataFramework.DateTimeFormat so
        /// the game can parse it.
        /// </summary>
        private static string Date(double days)
        {
            return DateTime.UtcNow.AddDays(days).ToString(DataFramework.DateTimeFormat);
        }

        [Fact]
        public void TheStateFollowsTheDatesAndTheRankingFromTheServer()
        {
            var framework = SocialSetup.Start();
            var board = framework.Leaderboard;
            var tournament = framework.GameConfig.GameConfiguration.leaderboard;
            tournament.startDate = Date(-1);
            tournament.endDate = Date(1);
            // With the configured minimum level still in place, the player is expected to be below
            // the gate.
            Assert.Equal(LeaderboardState.UnderMinLevel, board.ReadState());
            // Lowering the gate to 0 and allowing updates gives RunningNoScore after one step,
            // because no ranking has been loaded yet.
            framework.GameConfig.UI.leaderboards.minLevel = 0;
            board.AllowUpdate = true;
            Engine.Step();
            Assert.Equal(LeaderboardState.RunningNoScore, board.State);

            // The reward bands are ranks 0–1, 2–3 and 4–50; the own entry has score 300 and
            // ownRank 1.
            AmazonLambdaClient.RegisterHandler("test:GetLeaderboardRanking", r => new InvokeResponse
            {
                Payload = new MemoryStream(Encoding.UTF8.GetBytes(
                    "{\"rewards\":[{\"minRank\":0,\"maxRank\":1,\"productId\":\"a\"},{\"minRank\":2,\"maxRank\":3,\"productId\":\"b\"},{\"minRank\":4,\"maxRank\":50,\"productId\":\"c\"}]," +
                    "\"promotionRanks\":3,\"relegationRanks\":2,\"ownRank\":1,\"targetSize\":50," +
                    "\"topRanks\":[{\"score\":500,\"profileName\":\"Bob\"},{\"score\":300,\"profileName\":\"Me\",\"isOwn\":true}]}"))
            });
            bool updated = false;
            board.UpdateLeaderboard(() => updated = true);
            Assert.True(SocialSetup.StepUntil(() => updated));

            // One step after the callback lets State take in the loaded ranking.
            Engine.Step();
            Assert.Equal(LeaderboardState.RunningWithScore, board.State);
            Assert.Equal(300, board.CurrentScore);
            Assert.Equal(1, board.CurrentLeaderboard.topRanks[1].rank);
            // The upper ranks of the first two bands, 1 and 3, are expected highest first; the
            // 4–50 band's 50 is not among them.
            Assert.Equal(new[] { 3, 1 }, LeaderboardBehaviour.DecendingGiftRanks);
            Assert.Equal(3, LeaderboardBehaviour.PromotionRanks);

            // A tournament that ended a day ago is expected to read as FinishedWithScore, and one
            // that ended eight days ago as NoConfig.
            tournament.endDate = Date(-1);
            Assert.Equal(LeaderboardState.FinishedWithScore, board.ReadState());
            tournament.endDate = Date(-8);
            Assert.Equal(LeaderboardState.NoConfig, board.ReadState());
        }

        [Fact]
        public void TheStartPopupShowsOnceAndTheNextTournamentShowsTheEndPopupWithTheRank()
        {
            var framework = SocialSetup.Start();
            var board = framework.Leaderboard;
            var tournament = framework.GameConfig.GameConfiguration.leaderboard;
            tournament.startDate = Date(-1);
            tournament.endDate = Date(1);
            framework.GameConfig.UI.leaderboards.minLevel = 0;
            // ownRank 4 is expected to appear later in the end popup as "5", one higher.
            AmazonLambdaClient.RegisterHandler("test:GetLeaderboardRanking", r => new InvokeResponse
            {
                Payload = new MemoryStream(Encoding.UTF8.GetBytes("{\"rewards\":[],\"ownRank\":4,\"topRanks\":[]}"))
            });

            // Allowing updates is enough for the start popup to show and for 1 to be recorded as
            // the last started tournament seen.
            board.AllowUpdate = true;
            Assert.True(SocialSetup.StepUntil(() => PopupManager.Instance.GetStackedPopupNames() == "PopupTournamentStart"));
            Assert.Equal(1, framework.UserData.Settings.LastTournementStartedSeen);
            PopupManager.Instance.ClosePU(false);

            // Moving to tournament 2 and enqueuing the status commands is expected to show the end
            // popup first, then the start popup of 2 after it is closed.
            tournament.tournamentInfo.tournament = 2;
            PopupManager.Instance.EnqueueUiBlockingCommands(board.CheckStatusPuCommands());

            Assert.True(SocialSetup.StepUntil(() => PopupManager.Instance.GetStackedPopupNames() == "PopupTournamentEnd"));
            var end = UnityEngine.Object.FindObjectOfType<PopupTournamentEnd>();
            Assert.Contains(end.GetComponentsInChildren<TMPro.TMP_Text>(true), t => t.text == "5");
            Assert.Equal(2, framework.UserData.Settings.LastTournementEndedSeenFor);
            PopupManager.Instance.ClosePU(false);
            Assert.True(SocialSetup.StepUntil(() => PopupManager.Instance.GetStackedPopupNames() == "PopupTournamentStart"));
            Assert.Equal(2, framework.UserData.Settings.LastTournementStartedSeen);
        }
    }
}
