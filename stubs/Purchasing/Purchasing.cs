// Plain stand-in for Unity IAP (UnityEngine.Purchasing), written for this project.
// Billing is a service that is not rebuilt here: initialisation lists the products the code adds (made-up price,
// the id as title), and every purchase is answered unpaid with OnPurchaseFailed(PaymentDeclined).
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing {
    public enum ProductType {
        Consumable,
        NonConsumable
    }

    public enum PurchaseProcessingResult {
        Complete
    }

    /// <summary>Initialisation never fails here.</summary>
    public enum InitializationFailureReason {
    }

    public enum PurchaseFailureReason {
        PaymentDeclined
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
        internal ProductDefinition(string id) {
            this.id = id;
            storeSpecificId = id;
        }

        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
    }

    public class ProductMetadata {
        internal ProductMetadata(string title, string description, string currencyCode, decimal localizedPrice) {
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
        internal Product(ProductDefinition definition, ProductMetadata metadata) {
            this.definition = definition;
            this.metadata = metadata;
        }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }

        /// <summary>Every listed product can be bought (the purchase is then declined).</summary>
        public bool availableToPurchase { get { return true; } }
    }

    public class ProductCollection {
        private readonly List<Product> all;

        internal ProductCollection(IEnumerable<Product> products) {
            all = new List<Product>(products);
        }

        /// <summary>The product with that id, or null.</summary>
        public Product WithID(string id) {
            return all.Find(p => p.definition.id == id);
        }
    }

    /// <summary>Never made here: with no payment service no purchase is processed.</summary>
    public class PurchaseEventArgs {
        private PurchaseEventArgs() {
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

        /// <summary>
        /// The modules are ignored here; in Unity IAP they supply the store that the builder
        /// configures.
        /// </summary>
        public static ConfigurationBuilder Instance(IPurchasingModule first, params IPurchasingModule[] rest) {
            return new ConfigurationBuilder();
        }

        /// <summary>
        /// The product type is dropped in this stub, so ProductDefinition carries no type; Unity
        /// IAP keeps the type on the definition.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type) {
            definitions.Add(new ProductDefinition(id));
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
            // OnInitialized runs before Initialize returns; Unity IAP calls it later, once the
            // store has answered.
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
            callback(false);
        }
    }
}
