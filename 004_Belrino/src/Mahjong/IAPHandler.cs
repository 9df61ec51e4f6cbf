using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace Belrino.Mahjong
{
	/// <summary>
	/// In-app purchases through the store: products, buying, and the goods a purchase grants.
	/// </summary>
	public class IAPHandler : MonoBehaviour
	{
		public event Action<UnityEngine.Purchasing.Product, GameConfiguration.Product.Goods> PurchaseSucceeded;

		public event Action<UnityEngine.Purchasing.Product> PurchaseFailed;

		public bool IsInitialized { get; private set; }

		public ProductMetadata GetProductMeta(string productId)
		{
			return null;
		}

		public void BuyProductID(string productId)
		{
		}
	}
}
