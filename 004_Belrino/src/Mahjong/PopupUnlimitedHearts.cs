/*
 * A popup that is skipped while unlimited hearts are active. It shows the shortest unlimited-heart
 * duration offered in the shop, and on Continue it hands its close callback to the shop popup it
 * opens.
 */
using static Belrino.Mahjong.GameConfiguration;
using I2.Loc;
using Belrino.Extension;
using System.Linq;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class PopupUnlimitedHearts : PopupBase
    {
        private static readonly string LocStringText = "pu_infiniteHearts_text";

        [SerializeField]
        private Text rewardText;

        public void Continue()
        {
            // The close callback is moved to the shop popup: it is cleared here before this popup
            // closes, then passed to the shop popup as its onClose.
            var onCloseTemp = OnClose;
            OnClose = null;
            ClosePU();

            PopupManager.ShowPU(PopupType.Shop, OpenFlags.None, new ShopPopupData()
            {
                onClose = onCloseTemp
            });
        }

        public override ErrorType CheckOpenConditions(PopupDataBase data)
        {
            return UserData.Consumables.UnlimitedHeartsActive ? ErrorType.NoShow : ErrorType.None;
        }

        private void OnEnable()
        {   
            Assert.IsTrue(rewardText != null, "rewardText != null");

            string[] shopProductIds = GameConfig.UI.shopPopup.products.Select(p => p.id).ToArray();
            var shopProducts = GameConfig.GameConfiguration.GetProductsByIds(shopProductIds);

            // Products without a heart duration, or with one under a minute, are ignored, and if
            // none qualify the text shows int.MaxValue. Example: durations of 60 and 1440 minutes
            // give 60.
            int minTimeSpan = int.MaxValue;
            for (int i = 0; i < shopProducts.Count; i++)
            {
                var timeSpan = 0;
                var goods = shopProducts[i].goods.heart;
                if (goods != null && goods.duration != null)
                {
                    timeSpan = (int)goods.duration.GetTimeSpan().TotalMinutes;
                }

                if (timeSpan > 0)
                {
                    minTimeSpan = Mathf.Min(minTimeSpan, timeSpan);
                } 
            }

            rewardText.text = string.Format(ScriptLocalization.Get(LocStringText), minTimeSpan);
        }
    }
}
