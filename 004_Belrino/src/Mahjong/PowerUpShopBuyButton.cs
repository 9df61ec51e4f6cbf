/*
 * Shows a power-up product's gold price and bundle amount, and exposes both after Init.
 */
using static Belrino.Mahjong.GameConfiguration;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
    public class PowerUpShopBuyButton : MonoBehaviour
    {
        [SerializeField]
        private Text costs;

        [SerializeField]
        private Text amount;

        /// <summary>
        /// Null until Init runs, and Amount stays zero until then.
        /// </summary>
        public Product Product { get; private set; }

        public int Amount { get; private set; }


        public void Init(Product product, int amount)
        {
            costs.text = product.price.gold.ToString();
            // The amount is shown with an x suffix; for example, 3 becomes "3x".
            this.amount.text = amount + "x";
            Product = product;
            Amount = amount;
        }

        private void Awake()
        {
            Assert.IsTrue(costs != null, "costs != null");
            Assert.IsTrue(amount != null, "amount != null");
        }
    }
}
