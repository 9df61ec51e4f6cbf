/*
 * Popup data for a sale's outcome: success flag, I2Header and I2Text strings, amount text and
 * goods icon.
 */
using UnityEngine;

namespace Belrino.Mahjong
{
    public class SaleResultData : PopupBase.PopupDataBase
    {
        public bool success = false;
        public string I2Header = null;
        public string I2Text = null;
        public string amountText;
        public GameObject goodsIcon;
    }
}
