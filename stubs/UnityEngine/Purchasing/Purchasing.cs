// Stand-in for Unity IAP (UnityEngine.Purchasing): a store that answers unpaid. Its products carry a
// price but no receipt, and every purchase is declined; callbacks arrive at the end of a frame.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    public enum ProductType
    {
        NonConsumable
    }

    public enum PurchaseProcessingResult
    {
        Complete
    }

    public enum PurchaseFailureReason
    {
        PaymentDeclined
    }

    public enum InitializationFailureReason
    {
        NoProductsAvailable
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IExtensionProvider
    {
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }

        public ProductDefinition(string id, string storeSpecificId = null)
        {
            this.id = id;
            this.storeSpecificId = storeSpecificId ?? id;
        }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }

        public ProductMetadata(string priceString, string currencyCode, decimal price)
        {
            localizedPriceString = priceString;
            isoCurrencyCode = currencyCode;
            localizedPrice = price;
        }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        /// <summary>The store's proof of purchase; null while the product is not owned.</summary>
        public string receipt { get; private set; }

        public Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase, string receipt)
        {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
            this.receipt = receipt;
        }
    }

    public class ProductCollection
    {
        readonly Product[] all;

        public ProductCollection(IEnumerable<Product> products)
        {
            all = products.ToArray();
        }

        /// <summary>The product with this id (or store-specific id), or null.</summary>
        public Product WithID(string id)
        {
            return all.FirstOrDefault(p => p.definition.id == id) ?? all.FirstOrDefault(p => p.definition.storeSpecificId == id);
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }

        public PurchaseEventArgs(Product purchasedProduct)
        {
            this.purchasedProduct = purchasedProduct;
        }
    }

    public class StandardPurchasingModule
    {
        static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        StandardPurchasingModule()
        {
        }

        public static StandardPurchasingModule Instance()
        {
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> products = new List<ProductDefinition>();

        ConfigurationBuilder()
        {
        }

        /// <summary>
        /// The module argument is ignored and the builder starts empty; in Unity IAP the module
        /// supplies the store that the builder is configured for.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module)
        {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type is dropped, so definitions here carry none, unlike Unity IAP's
        /// ProductDefinition, which keeps its type. A repeated id is skipped, so the first
        /// definition added for an id stays.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            if (products.All(p => p.id != id)) products.Add(new ProductDefinition(id));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        /// <summary>Callbacks waiting for the end of the frame, as the store answers asynchronously.</summary>
        static readonly List<Action> pending = new List<Action>();

        static UnityPurchasing()
        {
            Engine.AfterUpdate += RunPending;
            Engine.ResetEvent += pending.Clear;
        }

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var store = new UnpaidStore(listener, builder.products);
            if (builder.products.Count == 0) Later(() => listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable));
            else Later(() => listener.OnInitialized(store, store));
        }

        internal static void Later(Action callback)
        {
            pending.Add(callback);
        }

        static void RunPending()
        {
            var due = pending.ToArray();
            pending.Clear();
            foreach (var callback in due)
            {
                try
                {
                    callback();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        /// <summary>The stand-in's store: every product is on sale at its own price, none is owned, every payment is declined.</summary>
        sealed class UnpaidStore : IStoreController, IExtensionProvider
        {
            readonly IStoreListener listener;

            public ProductCollection products { get; private set; }

            public UnpaidStore(IStoreListener listener, IEnumerable<ProductDefinition> definitions)
            {
                this.listener = listener;
                // Every product gets the same fixed price of 0.99 USD and is always on sale,
                // whereas a real store reports each product's own localized price and
                // availability.
                products = new ProductCollection(definitions.Select(d => new Product(d, new ProductMetadata("$0.99", "USD", 0.99m), true, null)));
            }

            public void InitiatePurchase(Product product)
            {
                // The request never reaches a payment flow: each purchase is declined at the end
                // of the frame, and ProcessPurchase is never called, unlike Unity IAP, where a
                // completed payment goes to ProcessPurchase with a receipt.
                Later(() => listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined));
            }
        }
    }
}
