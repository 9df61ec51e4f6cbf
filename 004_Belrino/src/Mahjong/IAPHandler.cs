/*
 * Sells consumable products through the store and grants their goods only after the server accepts
 * the receipt. Start builds the store catalogue from the configured products that have a store id
 * and initializes it; the store answers through the IStoreListener methods, which set the
 * controller that IsInitialized checks. BuyProductID hands a purchase to the store, and
 * ProcessPurchase then sends the receipt to the lambda and returns Pending. The lambda's success
 * callback confirms the purchase, credits consumables and progress, marks the player as a payer
 * and raises PurchaseSucceeded. Each failure path reports to analytics and raises PurchaseFailed.
 */
using System;
using Belrino.Mahjong.AnalyticsDataDispatching;
using LitJson;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Purchasing;

namespace Belrino.Mahjong
{
	/// <summary>
	/// In-app purchases through the store: products, buying, and the goods a purchase grants.
	/// The store's products are the configured products with a store id; a paid purchase is
	/// validated by the server (StoreBuyGoods) before its goods are granted.
	/// </summary>
	public class IAPHandler : MonoBehaviour, IStoreListener
	{
		[SerializeField]
		private GameConfigBehaviour gameConfig;

		[SerializeField]
		private UserDataBehaviour userData;

		[SerializeField]
		private AWSCognitoLambda lambda;

		[SerializeField]
		private AnalyticsDataDispatcher analytics;

		private IStoreController controller;

		/// <summary>
		/// True only while a store initialization is under way, so that a second call does not
		/// start another one; both store callbacks clear it, which lets a later call retry after a
		/// failure.
		/// </summary>
		private bool initializing;

		public event Action<UnityEngine.Purchasing.Product, GameConfiguration.Product.Goods> PurchaseSucceeded;

		public event Action<UnityEngine.Purchasing.Product> PurchaseFailed;

		public bool IsInitialized { get { return controller != null; } }

		#region MonoBehaviour

		private void Awake()
		{
			Assert.IsTrue(gameConfig != null, "gameConfig != null");
			Assert.IsTrue(userData != null, "userData != null");
			Assert.IsTrue(lambda != null, "lambda != null");
			Assert.IsTrue(analytics != null, "analytics != null");
		}

		private void Start()
		{
			Initialize();
		}

		#endregion

		/// <summary>
		/// Null while the store is not ready or does not know the product.
		/// </summary>
		public ProductMetadata GetProductMeta(string productId)
		{
			var product = IsInitialized ? controller.products.WithID(productId) : null;
			return product != null ? product.metadata : null;
		}

		public void BuyProductID(string productId)
		{
			if (!IsInitialized)
			{
				// Buying before the store is ready starts a new initialization and reports failure
				// at once with a null product, so PurchaseFailed handlers must accept null.
				Debug.LogWarning("Store not initialized, cannot buy " + productId);
				Initialize();
				FirePurchaseFailed(null);
				return;
			}

			analytics.FirePurchaseCurrencyAttempting(IAPData(productId, GetProductMeta(productId)));
			controller.InitiatePurchase(productId);
		}

		private void Initialize()
		{
			if (IsInitialized || initializing)
			{
				return;
			}

			var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());
			foreach (var product in gameConfig.Products)
			{
				if (!string.IsNullOrEmpty(product.price.storeId))
				{
					// Registered as consumable under the config id, with the store id mapped for
					// Google Play only.
					builder.AddProduct(product.id, ProductType.Consumable, new IDs { { product.price.storeId, GooglePlay.Name } });
				}
			}

			initializing = true;
			UnityPurchasing.Initialize(this, builder);
		}

		#region IStoreListener

		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			initializing = false;
			this.controller = controller;
		}

		public void OnInitializeFailed(InitializationFailureReason error)
		{
			initializing = false;
			Debug.LogWarning("Store initialization failed: " + error);
		}

		/// <summary>
		/// Kept pending until the server validated the receipt; a receipt the server already used
		/// is confirmed without goods.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			var product = e.purchasedProduct;
			var configProduct = gameConfig.GameConfiguration.GetProductById(product.definition.id);
			var iapData = IAPData(product.definition.id, product.metadata);
			analytics.FirePurchaseCurrencyValidation(iapData);

			var receipt = new JsonData();
			receipt[LambdaTags.ReceiptProductID] = product.definition.id;
			receipt[LambdaTags.ReceiptTransactionID] = product.transactionID;
			receipt[LambdaTags.ReceiptPayload] = product.receipt;
			// The currency code is sent empty when the store has no metadata for the product.
			lambda.StoreBuyGoodsAsync(receipt, product.metadata != null ? product.metadata.isoCurrencyCode : string.Empty,
				result =>
				{
					// The purchase was left pending, so it is confirmed only here, once the server
					// has accepted the receipt; the goods are then added to both consumables and
					// progress.
					controller.ConfirmPendingProduct(product);
					userData.Consumables.UpdateVirtualGoods(configProduct.goods, true);
					userData.Progress.UpdateVirtualGoods(configProduct.goods);
					analytics.FirePurchaseCurrencySucceeded(iapData);
					userData.Settings.IsPayer = true;
					if (PurchaseSucceeded != null)
					{
						PurchaseSucceeded(product, configProduct.goods);
					}
				},
				error =>
				{
					// A receipt the server already used is confirmed without granting goods, which
					// closes the pending transaction; any other error leaves it pending and only
					// reports the failure.
					if (error.ToJson().Contains("ReceiptUsedError"))
					{
						controller.ConfirmPendingProduct(product);
						analytics.FirePurchaseCurrencyDuplicated(iapData);
					}
					else
					{
						analytics.FirePurchaseCurrencyFailed(iapData);
					}

					FirePurchaseFailed(product);
				},
				exception =>
				{
					analytics.FirePurchaseCurrencyFailed(iapData);
					FirePurchaseFailed(product);
				});
			// Pending keeps the transaction open in the store; the lambda callbacks above confirm
			// it later.
			return PurchaseProcessingResult.Pending;
		}

		public void OnPurchaseFailed(UnityEngine.Purchasing.Product product, PurchaseFailureReason failureReason)
		{
			var iapData = IAPData(product.definition.id, product.metadata);
			iapData.ErrorCode = failureReason.ToString();
			analytics.FirePurchaseCurrencyFailed(iapData);
			FirePurchaseFailed(product);
		}

		#endregion

		private void FirePurchaseFailed(UnityEngine.Purchasing.Product product)
		{
			if (PurchaseFailed != null)
			{
				PurchaseFailed(product);
			}
		}

		private static AnalyticsIAPData IAPData(string productId, ProductMetadata meta)
		{
			// Quantity is always 1; currency and price fields stay unset when the metadata is
			// null.
			var data = new AnalyticsIAPData { ProductId = productId, Quantity = 1 };
			if (meta != null)
			{
				data.Currency = meta.isoCurrencyCode;
				data.ItemPrice = meta.localizedPrice;
				data.ItemPriceFormatted = meta.localizedPriceString;
			}

			return data;
		}
	}
}
