/*
 * Data passed to the gift-effect popup. GiftEffectData carries the gift, its tracking type and an
 * optional pre-close action, and GiftData describes what was received.
 */
using UnityEngine;
using System;
using Belrino.Extension;
using static Belrino.Mahjong.GameConfiguration.UI.ShopPopup;
using UnityEngine.Purchasing;
using System.Collections.Generic;
using I2.Loc;

using static Belrino.Mahjong.GameConfiguration;

using Product = Belrino.Mahjong.GameConfiguration.UI.ShopPopup.Product;

namespace Belrino.Mahjong
{
    public class GiftEffectData : PopupBase.PopupDataBase
    {
        public GiftData gift;
        public GoodAquiredTracking trackingType;
        public Action<Action> preCloseAction;
    }

    public class GiftData
    {
        public GiftType giftType;
        public GameConfiguration.Product.Goods goods;
        public string productId;
        /// <summary>
        /// Starts as an empty list rather than null.
        /// </summary>
        public List<int> collectables = new List<int>();
    }
}
