// Stand-in for the store (Unity IAP, UnityEngine.Purchasing): products and prices come from the
// product catalogue; initialisation completes on a later frame once the device is online; every
// purchase answers unpaid unless a test set the store to pay; restore finds nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);

        void OnInitializeFailed(InitializationFailureReason error);

        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);

        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    /// <summary>
    /// Unity IAP's controller also has ConfirmPendingPurchase and a purchase overload that takes a
    /// Product; this stub keeps only these two members.
    /// </summary>
    public interface IStoreController
    {
        ProductCollection products { get; }

        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension
    {
    }

    public interface IGooglePlayStoreExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public class StandardPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        /// <summary>
        /// The module argument is ignored here, while in Unity IAP the module supplies the store
        /// that the builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            Products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        private static StoreRunner _runner;

        static UnityPurchasing()
        {
            Engine.Reset += () => PurchasesPaid = false;
        }

        // Test-facing: only a test's own call sets the store to pay; nothing else may set it.
        public static bool PurchasesPaid { get; set; }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (_runner == null)
            {
                var go = new GameObject("[Store]");
                Object.DontDestroyOnLoad(go);
                _runner = go.AddComponent<StoreRunner>();
            }
            _runner.StartCoroutine(InitializeWhenOnline(listener, builder));
        }

        private static IEnumerator InitializeWhenOnline(IStoreListener listener, ConfigurationBuilder builder)
        {
            // The store answers on a later frame, and waits for the network like the real one.
            do
            {
                yield return null;
            }
            while (!NPBinding.NetworkConnectivity.IsConnected);

            var catalog = ProductCatalog.LoadDefaultCatalog();
            var products = new List<Product>();
            foreach (var definition in builder.Products)
            {
                var item = catalog.products.FirstOrDefault(p => p.id == definition.id);
                if (item == null)
                {
                    continue;
                }
                // Prices come from the catalogue in its one currency, while Unity IAP takes
                // localizedPrice and isoCurrencyCode from the store in the player's local
                // currency.
                products.Add(new Product(definition, new ProductMetadata(catalog.currencyCode, (decimal)item.price)));
            }

            if (products.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                yield break;
            }
            var store = new Store(listener, new ProductCollection(products));
            listener.OnInitialized(store, store);
        }

        private class StoreRunner : MonoBehaviour
        {
        }

        private class Store : IStoreController, IExtensionProvider, IGooglePlayStoreExtensions
        {
            private readonly IStoreListener _listener;

            public Store(IStoreListener listener, ProductCollection products)
            {
                _listener = listener;
                this.products = products;
            }

            public ProductCollection products { get; }

            public void InitiatePurchase(string productId)
            {
                var product = products.WithID(productId);
                if (product == null)
                {
                    _listener.OnPurchaseFailed(new Product(new ProductDefinition(productId, ProductType.Consumable), null), PurchaseFailureReason.ProductUnavailable);
                    return;
                }
                if (!PurchasesPaid)
                {
                    _listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    return;
                }
                _listener.ProcessPurchase(new PurchaseEventArgs(product));
            }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return this is T extension ? extension : default;
            }

            // No earlier purchase is ever found, so nothing is handed back.
            public void RestoreTransactions(Action<bool> callback)
            {
                callback?.Invoke(true);
            }
        }
    }
}
