/*
 * Keeps a shop item for refilling hearts in step with the player's heart count. Init stores the
 * item, subscribes to heart changes and applies the current state at once, then places the icon
 * text. Each later change locks the item and sets its icon text. The subscription is dropped when
 * the component is destroyed.
 */
using UnityEngine;
using Belrino.UI;
using Facebook.Unity;

namespace Belrino.Mahjong
{
    public class HeartRefillUpdater : MonoBehaviour
    {
        private ShopItem item;

        private static UserDataBehaviour UserData => DataFramework.Instance.UserData;

        public void Init(ShopItem item)
        {
            this.item = item;

            // Removing the handler before adding it keeps a repeated Init from subscribing twice.
            DataFramework.Instance.UserData.Consumables.HeartsChanged -= OnHeartsChanged;
            DataFramework.Instance.UserData.Consumables.HeartsChanged += OnHeartsChanged;

            OnHeartsChanged(null);

            (item.HeartIconText.transform as RectTransform).anchoredPosition = new Vector2()
            {
                y = 0.11f
            };

            (item.HeartIconText.transform as RectTransform).sizeDelta = new Vector2()
            {
                x = (item.HeartIconText.transform as RectTransform).sizeDelta.x,
                y = 0.5f
            };
        }

        private void OnHeartsChanged(Setting setting)
        {
            // The item cannot be bought while hearts are full or unlimited hearts are active.
            item.Locked = DataFramework.Instance.UserData.Consumables.HasMaxHearts() || DataFramework.Instance.UserData.Consumables.UnlimitedHeartsActive;

            int heartsAdded = UserData.Consumables.MaxHearts - UserData.Consumables.Hearts;
            // The text shows MaxHearts, not the difference. For example, with MaxHearts 5 and
            // Hearts 3, heartsAdded is 2 and the text reads "5". With full hearts it is empty.
            item.HeartIconText.text = heartsAdded > 0 ? UserData.Consumables.MaxHearts.ToString() : string.Empty;
        }

        private void OnDestroy()
        {
            if (DataFramework.IsNull == false)
            {
                DataFramework.Instance.UserData.Consumables.HeartsChanged -= OnHeartsChanged;
            }
        }
    }
}
