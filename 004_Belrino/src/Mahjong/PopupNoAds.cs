/*
 * Replaces this popup with the shop. The close callback is taken off this popup before it closes
 * and given to the shop data, so it belongs to the shop popup instead.
 */
using System;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Shows information about the noAds IAP.
    /// </summary>
    public class PopupNoAds : PopupBase
    {
        public void OnShop()
        {
            Action closeCallback = OnClose;
            OnClose = null;

            ClosePU(false);

            ShopPopupData shopData = new ShopPopupData
                                     {
                                         onClose = closeCallback
                                     };

            PopupManager.ShowPU(PopupType.Shop, OpenFlags.None, shopData);
        }
    }
}
