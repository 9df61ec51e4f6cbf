/*
 * Fills one shop entry for an unlimited-heart product. Init stores the product id, shows the
 * discount relative to the base product, the localized duration in days and the gold price, and
 * wires the buy button to the handler. Product data is looked up by id from the game configuration
 * each time it is needed.
 */
using System;
using Belrino.Extension;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Belrino.Mahjong
{
  public class UnlimitedHeartProductItem : MonoBehaviour
  {
    private const string LocStringDay = "pu_offers_day";
    private const string LocStringDays = "pu_offers_days";

    [SerializeField]
    private Text discountText;
    
    [SerializeField]
    private Text amountText;

    [SerializeField]
    private Text priceText;

    [SerializeField]
    private Button buyButton;


    private string productId;


    protected static GameConfigBehaviour GameConfig
    {
      get
      {
        return DataFramework.Instance.GameConfig;
      }
    }


    private void Awake()
    {
      Assert.IsTrue(discountText != null, "discountText != null");
      Assert.IsTrue(amountText != null, "amountText != null");
      Assert.IsTrue(priceText != null, "priceText != null");
      Assert.IsTrue(buyButton != null, "buyButton != null");
    }

    public void Init(string productId, Action<UnlimitedHeartProductItem> buttonHandler, string baseProductId)
    {
      Assert.IsFalse(productId.IsNullOrEmpty(), "productId.IsNullOrEmpty()");
      Assert.IsTrue(buttonHandler != null, "buttonHandler != null");

      this.productId = productId;

      // The assignment sets the discount text's visibility and the branch condition together, so
      // the base product shows no discount.
      if (discountText.enabled = !productId.Equals(baseProductId))
      {
        var baseDays = GetUnlimitedHeartProduct(baseProductId).goods.heart.duration.GetTimeSpan().TotalDays;
        var days = GetUnlimitedHeartProduct().goods.heart.duration.GetTimeSpan().TotalDays;

        // Example: base 1 day for 100 gold and this 7 days for 500 gives relation 7 and
        // relativePrice 700. The factor is (700-500)/700*100 = 28.57, floored to 28, then down to
        // a multiple of 5, so the text shows +25%.
        var relation = days / baseDays;
        var relativePrice = GetUnlimitedHeartProduct(baseProductId).price.gold * relation;
        var factor = Math.Floor((relativePrice - GetUnlimitedHeartProduct().price.gold) / relativePrice * 100);
        factor = Math.Floor(factor / 5) * 5;

        discountText.text = string.Format("+{0}%", factor);
      }

      var durationInDays = (int) GetUnlimitedHeartProduct().goods.heart.duration.GetTimeSpan().TotalDays;
      // Days are truncated to an integer, and exactly 1 uses the singular string.
      amountText.text = string.Format(I2.Loc.ScriptLocalization.Get(durationInDays == 1 ? LocStringDay : LocStringDays), durationInDays);

      priceText.text = GetUnlimitedHeartProduct().price.gold.ToString();

      // Each Init call adds another listener.
      buyButton.onClick.AddListener(() => { buttonHandler(this); });
    }

    public GameConfiguration.Product GetUnlimitedHeartProduct()
    {
      return GetUnlimitedHeartProduct(productId);
    }

    /// <summary>
    /// Asserts that the product exists and grants a positive number of hearts.
    /// </summary>
    private static GameConfiguration.Product GetUnlimitedHeartProduct(string productId)
    {
      var product = GameConfig.GameConfiguration.GetProductById(productId);

      Assert.IsTrue(product != null, "product != null");
      Assert.IsTrue(product.goods.heart.count > 0, "product.goods.heart.count > 0");

      return product;
    }
  }
}
