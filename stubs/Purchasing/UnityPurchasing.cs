// Stands in for Unity IAP (UnityEngine.Purchasing): a store with no billing behind it. Its products
// come from the catalogue stubs/Purchasing/catalog.json (embedded as "catalog.json"). Initialization
// answers at once. Every purchase answers unpaid, at once (inside InitiatePurchase), with
// OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined). Only a test may set
// UnityPurchasing.AnswerPaid; then purchases go through ProcessPurchase and an owned non-consumable
// keeps its receipt (in memory, for this store session).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult
    {
        Complete,
        Pending
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            this.type = type;
        }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
            availableToPurchase = true;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; internal set; }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        private readonly Dictionary<string, Product> byId = new Dictionary<string, Product>();

        internal ProductCollection(IEnumerable<Product> products)
        {
            foreach (Product p in products)
                byId[p.definition.id] = p;
        }

        /// <summary>The product with that id, or null when the store has none.</summary>
        public Product WithID(string id)
        {
            Product p;
            return id != null && byId.TryGetValue(id, out p) ? p : null;
        }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void InitiatePurchase(string productId);
    }

    public interface IStoreExtension
    {
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule instance;

        private StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            if (instance == null)
                instance = new StandardPurchasingModule();
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        private ConfigurationBuilder()
        {
        }

        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            products.RemoveAll(d => d.id == id);
            products.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>
        /// FOR TESTS ONLY. False (the default): every purchase is declined, as with no way to pay.
        /// A test may set it true to have purchases go through ProcessPurchase. Nothing else sets it.
        /// </summary>
        public static bool AnswerPaid;

        /// <summary>
        /// Looks the builder's products up in the catalogue and answers the listener at once:
        /// OnInitialized with those found, or OnInitializeFailed(NoProductsAvailable) if none is.
        /// </summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (listener == null)
                throw new ArgumentNullException("listener");
            if (builder == null)
                throw new ArgumentNullException("builder");

            Dictionary<string, JObject> catalog = ReadCatalog();
            List<Product> found = new List<Product>();
            foreach (ProductDefinition wanted in builder.products)
            {
                JObject entry;
                if (!catalog.TryGetValue(wanted.id, out entry))
                {
                    Debug.Log("UnityPurchasing: product " + wanted.id + " is not in the store's catalogue");
                    continue;
                }
                if (!string.Equals((string)entry["type"], wanted.type.ToString()))
                    Debug.Log("UnityPurchasing: product " + wanted.id + " is added as " + wanted.type + " but listed as " + (string)entry["type"]);
                ProductMetadata metadata = new ProductMetadata(
                    (string)entry["price"] ?? string.Empty,
                    (string)entry["title"] ?? string.Empty,
                    (string)entry["description"] ?? string.Empty);
                found.Add(new Product(wanted, metadata));
            }

            if (found.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            StubStore store = new StubStore(listener, new ProductCollection(found));
            listener.OnInitialized(store, store);
        }

        private static Dictionary<string, JObject> ReadCatalog()
        {
            Assembly assembly = typeof(UnityPurchasing).Assembly;
            using (Stream stream = assembly.GetManifestResourceStream("catalog.json"))
            {
                if (stream == null)
                    throw new InvalidOperationException("The IAP catalogue resource catalog.json is missing");
                using (StreamReader reader = new StreamReader(stream))
                {
                    JObject root = JObject.Parse(reader.ReadToEnd());
                    Dictionary<string, JObject> result = new Dictionary<string, JObject>();
                    foreach (JObject entry in (JArray)root["products"])
                        result[(string)entry["id"]] = entry;
                    return result;
                }
            }
        }
    }

    /// <summary>The store session handed to the listener: controller and extensions in one.</summary>
    internal class StubStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        private readonly IStoreListener listener;

        internal StubStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        public void InitiatePurchase(string productId)
        {
            Product product = products.WithID(productId);
            if (product == null)
            {
                Debug.Log("UnityPurchasing: no product " + productId + " to purchase");
                return;
            }
            InitiatePurchase(product);
        }

        public void InitiatePurchase(Product product)
        {
            if (product == null)
                throw new ArgumentNullException("product");
            if (!product.availableToPurchase || products.WithID(product.definition.id) != product)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                return;
            }
            if (!UnityPurchasing.AnswerPaid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }

            // Paid: the product carries a receipt while it is processed. A consumable's is used up
            // once the listener reports the purchase complete; a non-consumable keeps it.
            product.hasReceipt = true;
            PurchaseProcessingResult result = listener.ProcessPurchase(new PurchaseEventArgs(product));
            if (result == PurchaseProcessingResult.Complete && product.definition.type == ProductType.Consumable)
                product.hasReceipt = false;
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return this is T ? (T)(object)this : default(T);
        }

        /// <summary>Nothing is ever bought through a real account here, so there is nothing to restore.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            if (callback != null)
                callback(false);
        }
    }
}
