using System;
using Belrino.Mahjong.AnalyticsDataDispatching;
using UnityEngine;
using UnityEngine.Assertions;

namespace Belrino.Mahjong
{
    /// <summary>
    /// Buys products with gold: the product's gold price is taken from the player's consumables
    /// and its goods are granted to the consumables and the progress.
    /// </summary>
    public class VirtualGoodsHandler : MonoBehaviour
    {
        public enum ConsumeVirtualGoodResponseType
        {
            Successful,
            InsufficentQuantity
        }

        [SerializeField]
        private UserDataBehaviour userData;

        [SerializeField]
        private AnalyticsDataDispatcher analytics;

        private void Awake()
        {
            Assert.IsTrue(userData != null, "userData != null");
            Assert.IsTrue(analytics != null, "analytics != null");
        }

        /// <summary>
        /// Refuses, changing nothing, when the gold does not cover the price. With
        /// skipLowBalanceCheck the product is granted anyway and the gold goes down to at most 0.
        /// A tracking other than Silent also reports the received goods.
        /// </summary>
        public ConsumeVirtualGoodResponseType BuyProduct(GameConfiguration.Product product, GoodAquiredTracking tracking, bool skipLowBalanceCheck = false)
        {
            Assert.IsTrue(product != null, "product != null");

            int price = product.price.gold;
            var consumables = userData.Consumables;
            if (!skipLowBalanceCheck && consumables.Gold < price)
            {
                return ConsumeVirtualGoodResponseType.InsufficentQuantity;
            }

            consumables.Gold = Math.Max(consumables.Gold - price, 0);
            consumables.UpdateVirtualGoods(product.goods);
            userData.Progress.UpdateVirtualGoods(product.goods);

            analytics.FireConsumeProductSucceeded(new AnalyticsVirtualProductData
            {
                ItemPrice = price,
                ProductId = product.id
            });

            if (tracking != GoodAquiredTracking.Silent)
            {
                var itemReceivedData = new AnalyticsItemReceivedData(product.goods, tracking.ToString(), product.id);
                if (itemReceivedData.HasAnySendableData)
                {
                    analytics.FireItemReceived(itemReceivedData);
                }
            }

            return ConsumeVirtualGoodResponseType.Successful;
        }
    }
}
