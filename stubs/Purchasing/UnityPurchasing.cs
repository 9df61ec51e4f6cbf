// Stand-in for UnityEngine.Purchasing's store: ConfigurationBuilder, IDs, GooglePlay, StandardPurchasingModule, UnityPurchasing, IStoreListener, IStoreController, IExtensionProvider and the event / reason types. Answers unpaid.
using System;
using System.Collections.Generic;
using StandIns;

namespace UnityEngine.Purchasing
{
    public enum PurchaseProcessingResult { Complete, Pending }

    public enum PurchaseFailureReason { PurchasingUnavailable, ExistingPurchasePending, ProductUnavailable, UserCancelled, Unknown }

    public enum InitializationFailureReason { PurchasingUnavailable, NoProductsAvailable }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreExtension { }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
        void ConfirmPendingProduct(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() { return instance; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored and each call gives a new empty builder. Unity's builder takes
        /// its stores and their settings from these modules.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.Add(new ProductDefinition(id, type));
            return this;
        }

        /// <summary>The device's store (Google Play) knows the product by its id there.</summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, IDs storeIDs)
        {
            string storeId;
            // Only the GooglePlay entry counts here, and an IDs set without one falls back to the
            // plain id. In Unity the builder keeps every store's id and the store running on the
            // device uses its own.
            products.Add(new ProductDefinition(id, storeIDs.ids.TryGetValue(GooglePlay.Name, out storeId) ? storeId : id, type));
            return this;
        }
    }

    /// <summary>A product's ids in the stores, by store name.</summary>
    public class IDs : IEnumerable<KeyValuePair<string, string>>
    {
        internal readonly Dictionary<string, string> ids = new Dictionary<string, string>();

        public void Add(string id, params string[] stores)
        {
            foreach (var store in stores) ids[store] = id;
        }

        public IEnumerator<KeyValuePair<string, string>> GetEnumerator() { return ids.GetEnumerator(); }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    public static class GooglePlay
    {
        public const string Name = "GooglePlay";
    }

    public static class UnityPurchasing
    {
        /// <summary>Test switch: false (the default) and every purchase fails with PurchasingUnavailable;
        /// only a test sets it true, and then purchases go through with a receipt.</summary>
        public static bool StandInPaid;

        /// <summary>A reset engine is a fresh process: unpaid again.</summary>
        static UnityPurchasing()
        {
            StandIn.Engine.Resetting += () => StandInPaid = false;
        }

        /// <summary>Succeeds a frame later with the builder's products (no store prices: blank
        /// metadata); a builder without products fails with NoProductsAvailable.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var products = new List<Product>();
            foreach (var definition in builder.products)
                products.Add(new Product(definition, new ProductMetadata(string.Empty, string.Empty, 0m)));
            NextFrame.Run(() =>
            {
                if (products.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(new StoreController(listener, new ProductCollection(products)), new Extensions());
            });
        }

        sealed class Extensions : IExtensionProvider
        {
            public T GetExtension<T>() where T : IStoreExtension { return default(T); }
        }

        /// <summary>Purchases answer a frame later: unpaid they fail, paid the product gets a receipt and
        /// goes to ProcessPurchase; a Pending answer keeps it pending until ConfirmPendingProduct.</summary>
        sealed class StoreController : IStoreController
        {
            readonly IStoreListener listener;
            readonly List<Product> pending = new List<Product>();
            int transactionCount;

            public StoreController(IStoreListener listener, ProductCollection products)
            {
                this.listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                var product = products.WithID(productId);
                if (product == null)
                {
                    var unknown = new Product(new ProductDefinition(productId, ProductType.Consumable), null) { availableToPurchase = false };
                    NextFrame.Run(() => listener.OnPurchaseFailed(unknown, PurchaseFailureReason.ProductUnavailable));
                    return;
                }
                InitiatePurchase(product);
            }

            public void InitiatePurchase(Product product)
            {
                bool paid = StandInPaid;
                NextFrame.Run(() =>
                {
                    if (!paid)
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                        return;
                    }
                    if (pending.Contains(product))
                    {
                        listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                        return;
                    }
                    product.transactionID = "StandIn." + (++transactionCount);
                    product.receipt = "{\"Store\":\"StandIn\",\"TransactionID\":\"" + product.transactionID + "\",\"Payload\":\"{\\\"productId\\\":\\\"" + product.definition.storeSpecificId + "\\\"}\"}";
                    if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Pending) pending.Add(product);
                });
            }

            public void ConfirmPendingProduct(Product product)
            {
                // This only forgets the product, so a later InitiatePurchase of it is no longer
                // refused as ExistingPurchasePending. Unity's ConfirmPendingProduct also finishes
                // the transaction with the store.
                pending.Remove(product);
            }
        }
    }
}
