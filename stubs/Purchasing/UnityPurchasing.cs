// Stand-in for Unity IAP (a billing service): answers unpaid; only a test's own UnityPurchasing.TestAnswersPaid makes it answer paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        Consumable
    }

    public enum InitializationFailureReason
    {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason
    {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        Unknown
    }

    public enum PurchaseProcessingResult
    {
        Pending
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }

        /// <summary>
        /// The type argument is dropped here, while Unity IAP keeps it in the definition's type.
        /// </summary>
        public ProductDefinition(string id, ProductType type)
        {
            this.id = id;
            storeSpecificId = id;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public bool availableToPurchase { get; private set; }

        internal Product(ProductDefinition definition)
        {
            this.definition = definition;
            availableToPurchase = true;
        }
    }

    public class ProductCollection
    {
        public Product[] all { get; internal set; }

        public Product WithID(string id)
        {
            return Array.Find(all, p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        internal PurchaseEventArgs(Product product)
        {
            purchasedProduct = product;
        }
    }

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
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
    }

    public class StandardPurchasingModule : IPurchasingModule
    {
        public static StandardPurchasingModule Instance()
        {
            return new StandardPurchasingModule();
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> Products = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest)
        {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProducts(IEnumerable<ProductDefinition> products)
        {
            Products.AddRange(products);
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Test hook: when true, Initialize succeeds and every purchase is paid. Nothing in the start sets it.
        public static bool TestAnswersPaid;

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (!TestAnswersPaid)
            {
                listener.OnInitializeFailed(InitializationFailureReason.PurchasingUnavailable);
                return;
            }
            Store store = new Store(listener);
            store.products.all = builder.Products.ConvertAll(d => new Product(d)).ToArray();
            // The listener is called at once, inside Initialize, while Unity IAP answers later,
            // once the store has replied.
            listener.OnInitialized(store, store);
        }

        private class Store : IStoreController, IExtensionProvider, IAppleExtensions
        {
            private readonly IStoreListener listener;

            public Store(IStoreListener listener)
            {
                this.listener = listener;
                products = new ProductCollection();
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(Product product)
            {
                if (TestAnswersPaid)
                {
                    // ProcessPurchase runs before InitiatePurchase returns and its result is
                    // ignored, so a Pending answer changes nothing here.
                    listener.ProcessPurchase(new PurchaseEventArgs(product));
                }
                else
                {
                    listener.OnPurchaseFailed(product, PurchaseFailureReason.PurchasingUnavailable);
                }
            }

            /// <summary>
            /// Does nothing here; in Unity IAP it completes a purchase that ProcessPurchase left
            /// Pending.
            /// </summary>
            public void ConfirmPendingPurchase(Product product) { }

            public T GetExtension<T>() where T : IStoreExtension
            {
                return (T)(object)this;
            }

            // Nothing to restore.
            public void RestoreTransactions(Action<bool> callback)
            {
                callback(false);
            }
        }
    }
}
