// Plain stand-in for Unity IAP (UnityEngine.Purchasing), written for this project.
// Billing is a service that is not rebuilt here: initialisation lists the products the code adds (made-up price,
// the id as title), and every purchase is answered unpaid with OnPurchaseFailed(PaymentDeclined).
// Only test code can make a purchase succeed, by building a PurchaseEventArgs and calling ProcessPurchase itself.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
    public enum ProductType {
        Consumable,
        NonConsumable,
        Subscription
    }

    public enum PurchaseProcessingResult {
        Complete,
        Pending
    }

    public enum InitializationFailureReason {
        PurchasingUnavailable,
        NoProductsAvailable,
        AppNotKnown
    }

    public enum PurchaseFailureReason {
        PurchasingUnavailable,
        ExistingPurchasePending,
        ProductUnavailable,
        SignatureInvalid,
        UserCancelled,
        PaymentDeclined,
        DuplicateTransaction,
        Unknown
    }

    public interface IStoreListener {
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args);
        void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason);
    }

    public interface IStoreController {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
    }

    public interface IStoreExtension {
    }

    public interface IAppleExtensions : IStoreExtension {
        void RestoreTransactions(Action<bool> callback);
    }

    public interface IExtensionProvider {
        T GetExtension<T>() where T : IStoreExtension;
    }

    public interface IPurchasingModule {
    }

    public class ProductDefinition {
        public ProductDefinition(string id, string storeSpecificId, ProductType type) {
            this.id = id;
            this.storeSpecificId = storeSpecificId;
        }

        public ProductDefinition(string id, ProductType type) : this(id, id, type) {
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata {
        public ProductMetadata(string title, string description, string currencyCode, decimal localizedPrice) {
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product {
        public Product(ProductDefinition definition, ProductMetadata metadata, bool availableToPurchase = true) {
            this.definition = definition;
            this.metadata = metadata;
            this.availableToPurchase = availableToPurchase;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
    }

    public class ProductCollection {
        private readonly List<Product> all;

        public ProductCollection(IEnumerable<Product> products) {
            all = new List<Product>(products);
        }

        /// <summary>The product with that id, or null.</summary>
        public Product WithID(string id) {
            return all.Find(p => p.definition.id == id);
        }
    }

    public class PurchaseEventArgs {
        public PurchaseEventArgs(Product purchasedProduct) {
            this.purchasedProduct = purchasedProduct;
        }

        public Product purchasedProduct { get; private set; }
    }

    public class StandardPurchasingModule : IPurchasingModule {
        private static readonly StandardPurchasingModule instance = new StandardPurchasingModule();

        public static StandardPurchasingModule Instance() {
            return instance;
        }
    }

    public class ConfigurationBuilder {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();

        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) {
            return new ConfigurationBuilder();
        }

        public ConfigurationBuilder AddProduct(string id, ProductType type) {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing {
        /// <summary>Initialises at once: OnInitialized with the products the builder lists.</summary>
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder) {
            var products = new List<Product>();
            foreach (ProductDefinition d in builder.definitions) {
                products.Add(new Product(d, new ProductMetadata(d.id, d.id, "USD", 0.99m)));
            }
            listener.OnInitialized(new StubStoreController(listener, new ProductCollection(products)), new StubExtensionProvider());
        }
    }

    internal sealed class StubStoreController : IStoreController {
        private readonly IStoreListener listener;

        internal StubStoreController(IStoreListener listener, ProductCollection products) {
            this.listener = listener;
            this.products = products;
        }

        public ProductCollection products { get; private set; }

        /// <summary>No payment service here: every purchase is declined.</summary>
        public void InitiatePurchase(Product product) {
            Stubs.Engine.Write("purchase declined (no billing service): " + (product == null ? "null" : product.definition.id));
            listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
        }
    }

    internal sealed class StubExtensionProvider : IExtensionProvider, IAppleExtensions {
        public T GetExtension<T>() where T : IStoreExtension {
            return this is T ? (T)(object)this : default(T);
        }

        /// <summary>Nothing to restore: the callback gets false.</summary>
        public void RestoreTransactions(Action<bool> callback) {
            if (callback != null) callback(false);
        }
    }
}
