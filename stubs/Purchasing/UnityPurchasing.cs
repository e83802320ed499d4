// Stands in for Unity IAP (UnityEngine.Purchasing): a store with no billing behind it. Its products
// come from the catalogue stubs/Purchasing/catalog.json (embedded as "catalog.json"); initializing
// answers at once. Every purchase answers unpaid, at once (inside InitiatePurchase), with
// OnPurchaseFailed(product, PaymentDeclined). Only a test may set UnityPurchasing.AnswerPaid; then
// purchases go through ProcessPurchase and a non-consumable keeps its receipt for this session.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }

    public enum PurchaseProcessingResult { Complete }

    public enum PurchaseFailureReason { PaymentDeclined }

    /// <summary>(The stand-in never fails to initialize.)</summary>
    public enum InitializationFailureReason { }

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
        public ProductMetadata(string priceString, string title, string description)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
        }

        public string localizedPriceString { get; }
        public string localizedTitle { get; }
        public string localizedDescription { get; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        readonly List<Product> all;

        internal ProductCollection(List<Product> all) { this.all = all; }

        /// <summary>The product with that id, or null when the store has none.</summary>
        public Product WithID(string id) { return all.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }

        public Product purchasedProduct { get; }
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
    }

    public interface IStoreExtension { }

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
        public static StandardPurchasingModule Instance() { return new StandardPurchasingModule(); }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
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

        /// <summary>Looks the builder's products up in the catalogue and answers OnInitialized at once.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            JObject catalog;
            using (var reader = new StreamReader(typeof(UnityPurchasing).Assembly.GetManifestResourceStream("catalog.json")))
                catalog = JObject.Parse(reader.ReadToEnd());
            var products = builder.products.Select(d =>
            {
                JToken entry = catalog["products"].First(e => (string)e["id"] == d.id);
                return new Product(d, new ProductMetadata((string)entry["price"], (string)entry["title"], (string)entry["description"]));
            }).ToList();
            var store = new StubStore(listener, new ProductCollection(products));
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store session handed to the listener: controller and extensions in one.</summary>
    class StubStore : IStoreController, IExtensionProvider, IAppleExtensions
    {
        readonly IStoreListener listener;

        internal StubStore(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; }

        public void InitiatePurchase(Product product)
        {
            if (!UnityPurchasing.AnswerPaid)
            {
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                return;
            }
            // Paid: the product carries a receipt while it is processed; a consumable's is used up
            // once the purchase is complete, a non-consumable keeps it.
            product.hasReceipt = true;
            listener.ProcessPurchase(new PurchaseEventArgs(product));
            if (product.definition.type == ProductType.Consumable)
                product.hasReceipt = false;
        }

        public T GetExtension<T>() where T : IStoreExtension { return (T)(object)this; }

        /// <summary>Nothing is bought through a real account here: nothing to restore.</summary>
        public void RestoreTransactions(Action<bool> callback) { callback(false); }
    }
}
