/*
 * Fills a scrolling list with one entry per reward of the current league each time the popup is
 * enabled, and refuses to open without ranking data. ShowPrices destroys the rows it made before,
 * places a copy of the prefab under the scroll content for each reward, stacks the copies downward
 * by the prefab's height and then resizes the content to fit them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Popup where you can see the rewards of the current leaderboard league.
    /// </summary>
    public class PopupLeaderboardPrices : PopupBase
    {
        #region Properties

        private static LeaderboardBehaviour Leaderboard
        {
            get { return DataFramework.Instance.Leaderboard; }
        }

        #endregion

        #region Serialized members

        [SerializeField]
        private LeaderboardPriceEntry priceEntryPrefab;

        [SerializeField]
        private ScrollRectExtended priceScrollRect;

        #endregion

        #region Members

        private List<LeaderboardPriceEntry> priceEntries = new List<LeaderboardPriceEntry>();

        #endregion

        public override ErrorType CheckOpenConditions(PopupDataBase data)
        {
            // Being offline, being unable to take part and lacking ranking data are all reported
            // as NoInternetConnection, and any running first-time tutorial is ended.
            if (Application.internetReachability == NetworkReachability.NotReachable || !Leaderboard.CanParticipate || !Leaderboard.HasRankingInformation)
            {
                FTUEManager.Instance.EndFTUE();

                return ErrorType.NoInternetConnection;
            }

            return ErrorType.None;
        }

        private void ShowPrices()
        {
            // Rows from an earlier enable are removed first, so reopening the popup does not list
            // them twice.
            priceEntries.ForEach( r => Destroy(r.gameObject) );
            priceEntries.Clear();

            // The prefab's height is the row pitch. Row n sits n heights below the prefab's own
            // position, so with a height of 80 the third reward is 160 units lower.
            float cellHeight = (priceEntryPrefab.transform as RectTransform).sizeDelta.y;

            int cellCounter = 0;
            foreach (GameConfiguration.Leaderboard.Reward reward in DataFramework.Instance.Leaderboard.Leaderboard.leagueDefinition.rewards)
            {
                LeaderboardPriceEntry priceEntry = Instantiate(priceEntryPrefab, priceScrollRect.content);
                // The player's own rank goes to each entry along with its reward.
                priceEntry.UpdateWithData(reward, Leaderboard.CurrentLeaderboard.ownRank);
                (priceEntry.transform as RectTransform).anchoredPosition = (priceEntryPrefab.transform as RectTransform).anchoredPosition;
                (priceEntry.transform as RectTransform).anchoredPosition -= new Vector2{y = cellHeight * cellCounter++};

                priceEntries.Add(priceEntry);
            }

            Vector2 contentSize = priceScrollRect.content.sizeDelta;
            // With 5 rows of 80 the content becomes 410 tall: the rows plus a 10-unit margin.
            contentSize.y = cellHeight * priceEntries.Count + 10;
            priceScrollRect.content.sizeDelta = contentSize;
        }

        #region Unity functions

        private void Awake()
        {
            Assert.IsTrue(priceEntryPrefab != null, "priceEntryPrefab != null");
            Assert.IsTrue(priceScrollRect != null, "priceScrollRect != null");
        }

        private void OnEnable()
        {
            ShowPrices();
        }

        #endregion
    }
}
