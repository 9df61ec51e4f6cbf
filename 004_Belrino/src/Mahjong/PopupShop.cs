/*
 * Gold shop popup that opens only once IAP is initialised and metadata exists for every configured
 * product. On enable, a coroutine polls the same check each frame. When the check passes,
 * IAPItemManager builds the packages and sprite order and popup layers are refreshed. Disabling
 * stops that coroutine and clears the items.
 */
using I2.Loc;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;
using Belrino.Extension;
using System.Collections;

namespace Belrino.Mahjong
{
    public class PopupShop : PopupBase
    {
        [SerializeField]
        IAPItemManager iapItemManager;

        public static IAPHandler IAPHandler { get { return DataFramework.Instance.IAPHandler; } }

        public override ErrorType CheckOpenConditions(PopupDataBase data)
        {
            if (!IAPHandler.IsInitialized)
            {
                // An uninitialised IAP handler is reported as a missing connection.
                return ErrorType.NoInternetConnection;
            }

            var productList = GameConfig.GameConfiguration.ui.shopPopup.products;
            // TrueForAll returns true for an empty list, so a config with no products counts as
            // ready.
            var allDataAvailable = productList.TrueForAll(p => IAPHandler.GetProductMeta(p.id) != null);

            return allDataAvailable ? ErrorType.None : ErrorType.PackageNotReady;
        }

        protected override void UpdatePopup(PopupDataBase newData)
        {
            // Null data keeps the previous close callback and settings.
            if (newData != null)
            {
                Assert.IsTrue(newData is ShopPopupData, "data is ShopData");

                OnClose = newData.onClose;
                HidesPreviousPus = ((ShopPopupData)newData).hidePreviousPus;

                // The data's permanentOnClose becomes the item manager's OnFinished callback.
                iapItemManager.OnFinished = ((ShopPopupData)newData).permanentOnClose;
            }
        }

        protected override void OnDisable()
        {
            StopAllCoroutines();

            iapItemManager.Clear();
            base.OnDisable();
        }

        public override void ClosePU(bool leave)
        {
            base.ClosePU(leave);
        }

        void OnEnable()
        {
            StartCoroutine(CreateItemsWhenShopReady());
        }

        IEnumerator CreateItemsWhenShopReady()
        {
            // Yields one frame per failed check and loops until the check passes or OnDisable
            // stops it; the dummy data is ignored by the check.
            while (CheckOpenConditions(new PopupDataBase()) != ErrorType.None)
            {
                yield return null;
            }

            CreateItems();
            spriteGroup.UpdateList();
            PopupManager.UpdateLayers();
        }

        void CreateItems()
        {
            iapItemManager.CreateGoldPackages();
        }
    }
}
