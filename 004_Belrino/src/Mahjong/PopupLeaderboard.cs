/*
 * Drives a tournament leaderboard popup with three tabs chosen by toggles. Tab 0 rebuilds a list
 * of the top ranked players, tab 1 rebuilds a list of rewards, and tab 2 only switches its own
 * object. While enabled, the popup listens for ranking changes and rebuilds the current tab and
 * the player's own row each time one arrives. Each frame it also writes the remaining tournament
 * time, or a "tournament over" text, into a label. It can only be opened when the device is online
 * and the leaderboard data says the player can take part.
 */
using I2.Loc;
using System.Collections.Generic;
using System.Linq;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class PopupLeaderboard : PopupBase
    {
        /// <summary>
        /// Localization keys, resolved once in Awake into the three tag fields below.
        /// </summary>
        private const string TimeLocTag = "tournamet_timeLeft";
        private const string DayShortLocTag = "day_short";
        private const string TournamentOverLocTag = "tournament_over";

        private string dayTag;
        private string leftTag;
        private string overTag;

        /// <summary>
        /// Rows this popup created itself; they are destroyed and rebuilt on each refresh of their
        /// tab.
        /// </summary>
        private List<LeaderboardRankEntry> rankEntries = new List<LeaderboardRankEntry>();
        private List<LeaderboardPriceEntry> priceEntries = new List<LeaderboardPriceEntry>();

        private static LeaderboardBehaviour Leaderboard { get { return DataFramework.Instance.Leaderboard; } }
        private static FBHandler FbHandler { get { return DataFramework.Instance.FBHandler; } }

        [SerializeField]
        private LeaderboardRankEntry ownEntry;
        [SerializeField]
        private List<Toggle> toggles;
        [SerializeField]
        private List<GameObject> toggledObjects;
        [SerializeField]
        private LeaderboardRankEntry rankEntryPrefab;
        [SerializeField]
        private ScrollRectExtended rankScrollRect;
        [SerializeField]
        private LeaderboardPriceEntry priceEntryPrefab;
        [SerializeField]
        private ScrollRectExtended priceScrollRect;
        [SerializeField]
        private Text timeLeftLabel;

        /// <summary>
        /// Selected tab. It indexes both toggles and toggledObjects, which Awake requires to hold
        /// three items each, and OnEnable resets it to 0.
        /// </summary>
        private int currentIndex;

        public override ErrorType CheckOpenConditions(PopupDataBase data)
        {
            // Not being able to take part and missing leaderboard data are reported as the same
            // no-connection error as being offline.
            if (Application.internetReachability == NetworkReachability.NotReachable || !Leaderboard.CanParticipate || !Leaderboard.HasLeaederboardInformation)
            {
                FTUEManager.Instance.EndFTUE();
                return ErrorType.NoInternetConnection;
            }

            return ErrorType.None;
        }

        public void OnToggleClicked(bool active)
        {
            // Both the toggle turning off and the one turning on raise this event, so only the
            // active one is handled; the tab is found by looking for the first toggle that is on.
            if (active)
            {
                UpdateLeaderboard(toggles.FindIndex((t) => { return t.isOn; }));
            }
        }

        /// <summary>
        /// Its signature fits the RankingChanged event. When participation or data is missing it
        /// returns early and keeps the rows already shown.
        /// </summary>
        private void UpdateAll(LeaderboardBehaviour.LeaderboardRanking ranking = null)
        {
            if (!Leaderboard.CanParticipate || !Leaderboard.HasLeaederboardInformation)
            {
                return;
            }

            toggles.ForEach((t) => { t.isOn = t == toggles[currentIndex]; });
            UpdateLeaderboard(currentIndex);
            // The player's own row is built from local user data and the event's stars rather than
            // from the top-50 list. Facebook info is left null when the ID is null or empty.
            ownEntry.UpdateWithData(new RankingEntry()
            {
                score = UserData.Progress.RedStarCount(Leaderboard.EventId),
                rank = Leaderboard.CurrentLeaderboard.ownRank,
                profileName = UserData.Settings.ProfileName,
                profilePictureSpriteId = UserData.Settings.ProfilePictureSpriteId,
                profileBorderSpriteId = UserData.Settings.ProfileBorderSpriteId,
                facebook = FbHandler.Me.FacebookID.IsNullOrEmpty() ? null : new FacebookUserProfile.FacebookUserInformation() { id = FbHandler.Me.FacebookID }
            }, null);
        }

        private void UpdateLeaderboard(int index)
        {
            // Activates only the object at the chosen index by comparing references.
            toggledObjects.ForEach((t) => { t.SetActive(t == toggledObjects[index]); });
            currentIndex = index;

            if (index == 0)
            {
                ShowRanks();
            }
            else if (index == 1)
            {
                ShowPrices();
            }
        }

        /// <summary>
        /// Rows are placed absolutely, offset downward from the prefab's position by height times
        /// rank. For example, a height of 80 and rank 3 puts the row 240 units lower.
        /// </summary>
        private void ShowRanks()
        {
            rankEntries.ForEach((r) => { Destroy(r.gameObject); });
            rankEntries.Clear();

            var height = (rankEntryPrefab.transform as RectTransform).sizeDelta.y;
            foreach (var entry in Leaderboard.CurrentLeaderboard.top50)
            {
                var e = Instantiate(rankEntryPrefab, rankScrollRect.content);
                // Each row gets the previous row, or null for the first one.
                e.UpdateWithData(entry, rankEntries.IsEmpty() ? null : rankEntries.Last());
                var rect = e.transform as RectTransform;
                rect.anchoredPosition = (rankEntryPrefab.transform as RectTransform).anchoredPosition;
                rect.anchoredPosition -= new Vector2() { y = height * entry.rank };
                rankEntries.Add(e);
            }

            var size = rankScrollRect.content.sizeDelta;
            // Content height fits all rows plus a margin of 10; for example, 50 rows of 80 give
            // 4010.
            size.y = height * rankEntries.Count + 10;
            rankScrollRect.content.sizeDelta = size;
        }

        /// <summary>
        /// Same layout as ShowRanks, but rows are offset by their position in the rewards list, and
        /// each row receives the player's own rank.
        /// </summary>
        private void ShowPrices()
        {
            priceEntries.ForEach((r) => { Destroy(r.gameObject); });
            priceEntries.Clear();

            var index = 0;
            var height = (priceEntryPrefab.transform as RectTransform).sizeDelta.y;
            foreach (var reward in DataFramework.Instance.Leaderboard.Leaderboard.rewards)
            {
                var e = Instantiate(priceEntryPrefab, priceScrollRect.content);
                e.UpdateWithData(reward, Leaderboard.CurrentLeaderboard.ownRank);
                var rect = e.transform as RectTransform;
                rect.anchoredPosition = (priceEntryPrefab.transform as RectTransform).anchoredPosition;
                rect.anchoredPosition -= new Vector2() { y = height * index++ };
                priceEntries.Add(e);
            }

            var size = priceScrollRect.content.sizeDelta;
            size.y = height * priceEntries.Count + 10;
            priceScrollRect.content.sizeDelta = size;
        }

        void Awake()
        {
            Assert.IsFalse(toggles.IsNullOrEmpty(), "toggles.IsNullOrEmpty()");
            Assert.IsTrue(toggles.Count == 3, "toggles.Count == 3");
            Assert.IsFalse(toggledObjects.IsNullOrEmpty(), "toggledObjects.IsNullOrEmpty()");
            Assert.IsTrue(toggledObjects.Count == 3, "toggledObjects.Count == 3");
            Assert.IsTrue(rankEntryPrefab != null, "rankEntryPrefab != null");
            Assert.IsTrue(rankScrollRect != null, "rankScrollRect != null");
            Assert.IsTrue(priceEntryPrefab != null, "priceEntryPrefab != null");
            Assert.IsTrue(priceScrollRect != null, "priceScrollRect != null");
            Assert.IsTrue(timeLeftLabel != null, "timeLeftLabel != null");
            // The texts are looked up once here and reused each frame by Update.
            leftTag = ScriptLocalization.Get(TimeLocTag);
            dayTag = ScriptLocalization.Get(DayShortLocTag);
            overTag = ScriptLocalization.Get(TournamentOverLocTag);
        }

        void OnEnable()
        {
            currentIndex = 0;

            // Removing the handler before adding it keeps it from being registered twice.
            Leaderboard.RankingChanged -= UpdateAll;
            Leaderboard.RankingChanged += UpdateAll;
            UpdateAll();
        }

        protected override void OnDisable()
        {
            // Unsubscribing stops ranking updates from rebuilding a popup that is not shown.
            Leaderboard.RankingChanged -= UpdateAll;
            base.OnDisable();
        }

        void Update()
        {
            if (Leaderboard.CanParticipate)
            {
                if (Leaderboard.RemainingTimeSpan.TotalSeconds > 0)
                {
                    var ts = Leaderboard.RemainingTimeSpan;
                    // Days are not padded; the rest is padded to two digits. For example, 1 day, 2
                    // h, 3 min and 4 s reads "1" + dayTag + " 02:03:04 " + leftTag.
                    timeLeftLabel.text = ts.Days + dayTag + " " + ts.Hours.ToString("00") + ":" + ts.Minutes.ToString("00") + ":" + ts.Seconds.ToString("00") + " " + leftTag;
                }
                else
                {
                    timeLeftLabel.text = overTag;
                }
            }
            else
            {
                timeLeftLabel.text = overTag;
            }
        }
    }
}
