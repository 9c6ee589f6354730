// Stand-in for Unity IAP (UnityEngine.Purchasing, the phone's store billing): initialises with the products given; every purchase answers unpaid unless a test approves it.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable, NonConsumable, Subscription }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum PurchaseFailureReason { ProductUnavailable, PaymentDeclined }
    public enum InitializationFailureReason { PurchasingUnavailable }

    public interface IPurchasingModule { }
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
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public ProductType type { get; private set; }
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }
        /// <summary>
        /// Always available in this stub; Unity IAP sets this from the product data the store
        /// reports.
        /// </summary>
        public Product(ProductDefinition definition) { this.definition = definition; availableToPurchase = true; }
    }

    public class ProductCollection
    {
        readonly List<Product> all = new List<Product>();
        public ProductCollection(IEnumerable<Product> products) { all.AddRange(products); }

        public Product WithID(string id)
        {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        public PurchaseEventArgs(Product purchasedProduct) { this.purchasedProduct = purchasedProduct; }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        /// <summary>
        /// The modules are ignored here; Unity IAP uses them to pick and configure the store.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Calls the listener's OnInitialized back with a store holding the products added.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            List<Product> products = builder.definitions.ConvertAll(d => new Product(d));
            StoreController store = new StoreController(listener, new ProductCollection(products));
            Debug.Log("Store initialised with " + products.Count + " products");
            // The listener is called back at once, inside Initialize; Unity IAP calls
            // OnInitialized asynchronously, once the store answers.
            listener.OnInitialized(store, store);
        }
    }

    /// <summary>The store: a purchase is declined (unpaid) unless a test has approved the next one.</summary>
    public class StoreController : IStoreController, IExtensionProvider, IAppleExtensions
    {
        static bool approveNext;
        readonly IStoreListener listener;

        public ProductCollection products { get; private set; }

        internal StoreController(IStoreListener listener, ProductCollection products)
        {
            this.listener = listener;
            this.products = products;
        }

        /// <summary>Test-only: the next purchase started is paid, and reaches ProcessPurchase.</summary>
        public static void ApproveNextPurchaseForTest()
        {
            approveNext = true;
        }

        public void InitiatePurchase(Product product)
        {
            if (approveNext)
            {
                approveNext = false;
                Debug.Log("Store purchase " + product.definition.id + " approved");
                // The returned PurchaseProcessingResult is dropped here, so Pending changes
                // nothing; in Unity IAP a Pending purchase stays open and is delivered again.
                listener.ProcessPurchase(new PurchaseEventArgs(product));
            }
            else
            {
                Debug.Log("Store purchase " + product.definition.id + " unpaid");
                listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
            }
        }

        public T GetExtension<T>() where T : IStoreExtension
        {
            return (T)(object)this;
        }

        /// <summary>Nothing was bought before, so there is nothing to restore.</summary>
        public void RestoreTransactions(Action<bool> callback)
        {
            callback(true);
        }
    }
}
