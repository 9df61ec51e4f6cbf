/*
 * Shows a banner with the text from StageBannerData; null data leaves the previous text in place.
 */
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    public class PopupStageBanner : PopupBase
    {
        [SerializeField]
        TMP_Text bannerText;

        protected override void UpdatePopup(PopupDataBase newData)
        {
            if (newData != null)
            {
                Assert.IsTrue(newData is StageBannerData, "data is StageBannerData");
                bannerText.text = ((StageBannerData)newData).Text;
            }
        }

        void Awake()
        {
            Assert.IsTrue(bannerText != null, "bannerText != null");
        }
    }
}
