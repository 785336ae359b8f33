// Stand-in for Unity IAP (UnityEngine.Purchasing): headless, no store. Products come back unpaid (no receipt), every
// purchase fails as ProductUnavailable, a restore reports false; callbacks come one frame later, as from a real store.
// Only a test may mark a product paid: StandInStore.MarkPaid(productId).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable }
    public enum PurchaseProcessingResult { Complete }
    public enum PurchaseFailureReason { ProductUnavailable }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public static class StandInStore
    {
        internal static readonly HashSet<string> Paid = new HashSet<string>();

        // For tests only (never called by game or host code): the product then has a receipt.
        public static void MarkPaid(string productId, bool paid = true)
        {
            if (paid) Paid.Add(productId); else Paid.Remove(productId);
        }

        internal static void NextFrame(Action action)
        {
            Action once = null;
            once = () => { Engine.OnFrame -= once; action(); };
            Engine.OnFrame += once;
        }
    }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
        public string id { get; }
        public ProductType type { get; }
    }

    public class ProductMetadata
    {
        public string localizedTitle { get; internal set; }
        public string localizedPriceString => "$0.99";   // no store catalog here: one placeholder price for every product
    }

    public class Product
    {
        internal Product(ProductDefinition definition) { this.definition = definition; metadata = new ProductMetadata { localizedTitle = definition.id }; }
        public ProductDefinition definition { get; }
        public ProductMetadata metadata { get; }
        public string receipt => StandInStore.Paid.Contains(definition.id) ? "{\"Store\":\"StandIn\",\"Payload\":\"" + definition.id + "\"}" : null;
        public bool hasReceipt => receipt != null;
    }

    public class ProductCollection
    {
        internal ProductCollection(Product[] all) { this.all = all; }
        public Product[] all { get; }
    }

    public class PurchaseEventArgs { }

    public interface IPurchasingModule { }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance() => new StandardPurchasingModule();
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();
        /// <summary>
        /// The modules are ignored here; the builder only collects product definitions.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) => new ConfigurationBuilder();
        public ConfigurationBuilder AddProduct(string id, ProductType type) { products.Add(new ProductDefinition(id, type)); return this; }
    }

    public interface IStoreExtension { }

    public interface IAppleExtensions : IStoreExtension
    {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider
    {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        /// <summary>
        /// This stub never calls ProcessPurchase, so the listener's code for granting a purchase
        /// never runs here.
        /// </summary>
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new Store(listener, new ProductCollection(builder.products.Select(d => new Product(d)).ToArray()));
            // OnInitializeFailed is never called here: initialization always succeeds, whereas
            // Unity IAP reports a failure when purchasing is unavailable.
            StandInStore.NextFrame(() => listener.OnInitialized(store, store));
        }

        class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            readonly IStoreListener _listener;
            public Store(IStoreListener listener, ProductCollection products) { _listener = listener; this.products = products; }
            public ProductCollection products { get; }
            public void InitiatePurchase(Product product) => StandInStore.NextFrame(() => _listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable));
            public T GetExtension<T>() where T : IStoreExtension => this is T t ? t : default;
            public void RestoreTransactions(Action<bool> callback) => StandInStore.NextFrame(() => callback(false));
        }
    }
}
