/*
 * Fills one row of a leaderboard reward list by turning a reward entry's zero-based rank bounds
 * into a localized one-based rank label. It enables a marker when the player's own rank falls
 * inside that band. It shows the gold count of the entry's linked product with a coin sprite.
 * Awake asserts that the three serialized UI references are assigned before UpdateWithData writes
 * to them.
 */
namespace Belrino.Mahjong
{
  using UnityEngine;
  using UnityEngine.Assertions;

  /// <summary>
  /// Class that represents an entry on the leaderboard price confirmation.
  /// </summary>
  public class LeaderboardPriceEntry : MonoBehaviour
  {
    private const string RankLocTag = "pu_leaderboard_rank";
    private const string RanksLocTag = "pu_leaderboard_ranks";
    private const string RanksEndlessLocTag = "pu_leaderboard_ranksEndless";
    #region Message Members (2)

    #region Public Message Methods (1)

    /// <summary>
    /// Update this entry with given data.
    /// </summary>
    /// <param name="entry">The reward entry.</param>
    /// <param name="ownRank">The player's own rank.</param>
    public void UpdateWithData(GameConfiguration.Leaderboard.Reward entry, int ownRank)
    {
      Assert.IsTrue(entry != null, "entry != null");

      // Equal bounds form a single rank, so minRank 0 shows as rank 1, while a maxRank of -1 marks
      // an open-ended band shown only by its lower bound.
      var isMinEqMax = (entry.minRank == entry.maxRank);
      var isEndless = (entry.maxRank == -1);
      var visualMinRank = entry.minRank;
      if (isMinEqMax) {
        rankText.text = string.Format(I2.Loc.ScriptLocalization.Get(RankLocTag), visualMinRank + 1);
      } else if (isEndless) {
        rankText.text = string.Format(I2.Loc.ScriptLocalization.Get(RanksEndlessLocTag), entry.minRank + 1);
      } else {
        rankText.text = string.Format(I2.Loc.ScriptLocalization.Get(RanksLocTag), entry.minRank + 1, entry.maxRank + 1);
      }

      // An ownRank of -1 never enables the marker; for a band 3..9 an ownRank of 5 does, and for
      // an open-ended band any ownRank at or above minRank does.
      bool isInRange = (ownRank != -1 && ownRank >= entry.minRank && (entry.maxRank == -1 || ownRank <= entry.maxRank));
      rewardMarker.enabled = isInRange;

      var product = DataFramework.Instance.GameConfig.GameConfiguration.GetProductById(entry.productId);
      Assert.IsTrue(product != null, "product != null");

      rewardText.text = product.goods.gold.count.ToString() + " <sprite=\"ShopCoin\" index=0>";
    }
    #endregion Public Message Methods
    #endregion Message Members

    #region Unity
    /// <summary>
    /// Awake, called by Unity.
    /// </summary>
    void Awake()
    {
      Assert.IsTrue(rankText != null, "rankText != null");
      Assert.IsTrue(rewardText != null, "rewardText != null"); 
      Assert.IsTrue(rewardMarker != null, "rewardMarker != null");
    }
    #endregion Unity

    #region Member Data
    [SerializeField] private TMPro.TMP_Text rankText = null;
    [SerializeField] private TMPro.TMP_Text rewardText = null;
    [SerializeField] private UnityEngine.UI.Image rewardMarker = null;
    #endregion Member Data
  }
}
