/*
 * Shows the gold of the ad manager's current product next to the total it would reach with the
 * additional product, and refreshes both every frame. The collect and increase buttons are passed
 * to that ad manager. UpdatePopup must have supplied the data before Update or either button runs.
 */
using UnityEngine.Assertions;
using UnityEngine.UI;
using TMPro;

namespace Belrino.Mahjong
{
    public class PopupMoreAds : PopupBase
    {
        #region Serialized members

        [UnityEngine.SerializeField]
        private TMP_Text collectedAmount = default(TMP_Text);

        [UnityEngine.SerializeField]
        private TMP_Text addingAmount = default(TMP_Text);

        #endregion

        #region Data

        private PopupMoreAdsData data;

        #endregion

        #region PopupBase overrides

        protected override void UpdatePopup(PopupDataBase newData)
        {
            Assert.IsTrue(newData is PopupMoreAdsData, "newData is PopupChallengeData");

            data = (PopupMoreAdsData)newData;
        }

        #endregion

        #region Unity functions

        public void OnCollect()
        {
            data.adManager.GrantReward();
        }

        public void OnIncrease()
        {
            data.adManager.OnAdditionalWatchClicked();
        }

        private void Update()
        {
            collectedAmount.text = data.adManager.CurrentProduct.goods.gold.count.ToString();
            // The second label shows the sum, so 50 gold plus an additional 25 shows 75.
            addingAmount.text = (data.adManager.CurrentProduct.goods.gold.count + data.adManager.AdditionalProduct.goods.gold.count).ToString();
        }
        #endregion
    }
}
