// Stand-in for the store's product types (Unity IAP, UnityEngine.Purchasing).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; }

        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string currencyCode, decimal localizedPrice)
        {
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string isoCurrencyCode { get; }

        public decimal localizedPrice { get; }
    }

    public class Product
    {
        public Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }

        public ProductMetadata metadata { get; }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> _products = new Dictionary<string, Product>();

        internal ProductCollection(IEnumerable<Product> products)
        {
            foreach (var product in products)
            {
                _products[product.definition.id] = product;
            }
        }

        public Product WithID(string id)
        {
            return _products.TryGetValue(id, out var product) ? product : null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; }
    }

    /// <summary>
    /// Unity IAP also has Pending, which keeps a purchase open until it is confirmed; this stub has
    /// only Complete.
    /// </summary>
    public enum PurchaseProcessingResult
    {
        Complete
    }

    /// <summary>
    /// Unity IAP has more reasons, such as UserCancelled and PurchasingUnavailable; this stub has
    /// only these two.
    /// </summary>
    public enum PurchaseFailureReason
    {
        ProductUnavailable,
        PaymentDeclined
    }

    /// <summary>
    /// Unity IAP also has PurchasingUnavailable and AppNotKnown; this stub has only this one.
    /// </summary>
    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    // The store's catalogue as shipped in Resources/IAPProductCatalog.json.
    [Serializable]
    public class ProductCatalog
    {
        public string currencyCode = "USD";
        public List<ProductCatalogItem> products = new List<ProductCatalogItem>();

        public static ProductCatalog LoadDefaultCatalog()
        {
            var asset = Resources.Load<TextAsset>("IAPProductCatalog");
            return asset == null ? new ProductCatalog() : JsonUtility.FromJson<ProductCatalog>(asset.text);
        }
    }

    [Serializable]
    public class ProductCatalogItem
    {
        public string id;
        public ProductType type;
        public string title;
        public string description;
        public double price;
    }
}
