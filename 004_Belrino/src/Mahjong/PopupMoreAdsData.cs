/*
 * Popup data that hands a FreeGoldAdManager reference to the receiving popup.
 */
namespace Belrino.Mahjong
{
    public class PopupMoreAdsData : PopupBase.PopupDataBase
    {
        public FreeGoldAdManager adManager;
    }
}
