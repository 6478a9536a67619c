// Stand-in for Unity IAP (UnityEngine.Purchasing), the billing service. No store is reached:
// UnityPurchasing.Initialize answers at once (synchronously, inside the call) with one Product per added id
// (price "¥120" x its position, JPY). A purchase answers unpaid (OnPurchaseFailed, PaymentDeclined) unless a
// test's own code has set UnityPurchasing.StandInPays; then ProcessPurchase is called. Ids a test puts in
// UnityPurchasing.StandInPending are delivered again through ProcessPurchase right after OnInitialized, as the
// store does with unfinished transactions; a product stays pending while ProcessPurchase returns Pending,
// until IStoreController.ConfirmPendingPurchase. The game and the Player never set these stand-in-only statics.
using System.Collections.Generic;

namespace UnityEngine.Purchasing
{
    public enum ProductType { Consumable }
    public enum FakeStoreUIMode { StandardUser }
    public enum PurchaseProcessingResult { Complete, Pending }
    public enum InitializationFailureReason { NoProductsAvailable }
    public enum PurchaseFailureReason { ExistingPurchasePending, ProductUnavailable, PaymentDeclined }

    public interface IExtensionProvider { }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(Product product);
        void ConfirmPendingPurchase(Product product);
    }

    public interface IStoreListener
    {
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product i, PurchaseFailureReason p);
        void OnInitialized(IStoreController controller, IExtensionProvider extensions);
    }

    public class ProductDefinition
    {
        public string id { get; private set; }
        public string storeSpecificId { get; private set; }
        public ProductType type { get; private set; }
        public ProductDefinition(string id, ProductType type) { this.id = id; storeSpecificId = id; this.type = type; }
    }

    public class ProductMetadata
    {
        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public ProductMetadata(string priceString, string title, string currencyCode)
        { localizedPriceString = priceString; localizedTitle = title; isoCurrencyCode = currencyCode; }
    }

    public class Product
    {
        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool availableToPurchase { get; private set; }
        internal Product(ProductDefinition definition, ProductMetadata metadata)
        { this.definition = definition; this.metadata = metadata; availableToPurchase = true; }
    }

    public class ProductCollection
    {
        private readonly Product[] products;
        internal ProductCollection(Product[] products) { this.products = products; }
        public Product[] all { get { return products; } }
        public Product WithID(string id)
        {
            foreach (Product p in products) if (p.definition.id == id) return p;
            return null;
        }
    }

    public class PurchaseEventArgs
    {
        public Product purchasedProduct { get; private set; }
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }
    }

    public class StandardPurchasingModule
    {
        private static StandardPurchasingModule instance;
        /// <summary>
        /// The mode is stored and read by nothing here, unlike Unity IAP, where it sets how the
        /// fake store's purchase dialog behaves.
        /// </summary>
        public FakeStoreUIMode useFakeStoreUIMode { get; set; }
        public static StandardPurchasingModule Instance()
        {
            if (instance == null) instance = new StandardPurchasingModule();
            return instance;
        }
    }

    public class ConfigurationBuilder
    {
        internal readonly List<ProductDefinition> definitions = new List<ProductDefinition>();
        private ConfigurationBuilder() { }
        /// <summary>
        /// The module argument is ignored here, unlike Unity IAP, where the module decides which
        /// store the builder configures.
        /// </summary>
        public static ConfigurationBuilder Instance(StandardPurchasingModule module) { return new ConfigurationBuilder(); }
        public ConfigurationBuilder AddProduct(string id, ProductType type)
        {
            definitions.RemoveAll(d => d.id == id);
            definitions.Add(new ProductDefinition(id, type));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        // Stand-in-only, for tests: a purchase pays when true; ids of unfinished purchases the store holds.
        public static bool StandInPays;
        public static readonly List<string> StandInPending = new List<string>();

        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            if (builder.definitions.Count == 0)
            {
                listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                return;
            }
            Product[] products = new Product[builder.definitions.Count];
            for (int i = 0; i < products.Length; i++)
            {
                ProductDefinition d = builder.definitions[i];
                products[i] = new Product(d, new ProductMetadata("¥" + (120 * (i + 1)), d.id, "JPY"));
            }
            Controller controller = new Controller(listener, new ProductCollection(products));
            listener.OnInitialized(controller, new Extensions());
            foreach (Product p in products)
                if (StandInPending.Contains(p.definition.id)) controller.Deliver(p);
        }

        private class Extensions : IExtensionProvider { }

        private class Controller : IStoreController
        {
            private readonly IStoreListener listener;
            public ProductCollection products { get; private set; }
            public Controller(IStoreListener listener, ProductCollection products) { this.listener = listener; this.products = products; }

            public void InitiatePurchase(Product product)
            {
                if (product == null || products.WithID(product.definition.id) != product) listener.OnPurchaseFailed(product, PurchaseFailureReason.ProductUnavailable);
                else if (StandInPending.Contains(product.definition.id)) listener.OnPurchaseFailed(product, PurchaseFailureReason.ExistingPurchasePending);
                else if (!StandInPays) listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                else
                {
                    StandInPending.Add(product.definition.id);
                    Deliver(product);
                }
            }

            internal void Deliver(Product product)
            {
                if (listener.ProcessPurchase(new PurchaseEventArgs(product)) == PurchaseProcessingResult.Complete)
                    ConfirmPendingPurchase(product);
            }

            public void ConfirmPendingPurchase(Product product)
            {
                if (product != null) StandInPending.Remove(product.definition.id);
            }
        }
    }
}
