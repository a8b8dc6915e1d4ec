// Stand-in for Unity IAP (UnityEngine.Purchasing, Unity's in-app purchasing package): a store that lists the products the
// game registers, with the prices given there, answers a frame or more later, answers every purchase "not paid" unless a
// test's own call says otherwise, and keeps no restore history (a new initialisation owns nothing).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Purchasing
{
    /// <summary>
    /// Unity IAP also has a Subscription type; this stub has only these two.
    /// </summary>
    public enum ProductType { Consumable, NonConsumable }

    public enum InitializationFailureReason { NoProductsAvailable }

    /// <summary>
    /// Unity IAP has more reasons, such as UserCancelled, but this stub only ever reports these
    /// two.
    /// </summary>
    public enum PurchaseFailureReason { PaymentDeclined, ProductUnavailable }

    public enum PurchaseProcessingResult { Complete, Pending }

    public class ProductDefinition
    {
        public ProductDefinition(string id, ProductType type) { this.id = id; this.type = type; }

        public string id { get; private set; }
        public ProductType type { get; private set; }
    }

    public class ProductMetadata
    {
        public ProductMetadata(string priceString, string title, string description, string currencyCode, decimal localizedPrice)
        {
            localizedPriceString = priceString;
            localizedTitle = title;
            localizedDescription = description;
            isoCurrencyCode = currencyCode;
            this.localizedPrice = localizedPrice;
        }

        public string localizedPriceString { get; private set; }
        public string localizedTitle { get; private set; }
        public string localizedDescription { get; private set; }
        public string isoCurrencyCode { get; private set; }
        public decimal localizedPrice { get; private set; }
    }

    public class Product
    {
        internal Product(ProductDefinition definition, ProductMetadata metadata) { this.definition = definition; this.metadata = metadata; }

        public ProductDefinition definition { get; private set; }
        public ProductMetadata metadata { get; private set; }
        public bool hasReceipt { get; internal set; }
    }

    public class ProductCollection
    {
        internal readonly List<Product> list = new List<Product>();

        public Product[] all { get { return list.ToArray(); } }

        public Product WithID(string id) { return list.FirstOrDefault(p => p.definition.id == id); }
    }

    public class PurchaseEventArgs
    {
        internal PurchaseEventArgs(Product product) { purchasedProduct = product; }

        public Product purchasedProduct { get; private set; }
    }

    public interface IStoreController
    {
        ProductCollection products { get; }
        void InitiatePurchase(string productId);
    }

    public interface IStoreListener
    {
        void OnInitialized(IStoreController controller);
        void OnInitializeFailed(InitializationFailureReason error);
        PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e);
        void OnPurchaseFailed(Product product, PurchaseFailureReason reason);
    }

    public class ConfigurationBuilder
    {
        internal readonly List<Product> products = new List<Product>();

        /// <summary>
        /// Unity IAP's AddProduct takes no metadata, since prices and titles come from the store.
        /// Here the caller supplies them, and they are returned unchanged.
        /// </summary>
        public ConfigurationBuilder AddProduct(string id, ProductType type, ProductMetadata metadata)
        {
            products.Add(new Product(new ProductDefinition(id, type), metadata));
            return this;
        }
    }

    public static class UnityPurchasing
    {
        public static void Initialize(IStoreListener listener, ConfigurationBuilder builder)
        {
            var controller = new StandInStore.Controller(listener, builder.products);
            LaterFrame.Run(() =>
            {
                if (controller.products.list.Count == 0) listener.OnInitializeFailed(InitializationFailureReason.NoProductsAvailable);
                else listener.OnInitialized(controller);
            });
        }
    }

    public static class StandInStore
    {
        static bool answerPaid;
        static Controller latest;

        // Test hooks: only a test calls these; nothing else sets answerPaid, so every purchase is "not paid" otherwise.
        public static void AnswerPaidForTests(bool paid) { answerPaid = paid; }

        // Back to a fresh store: answers "not paid" and the receipts of this run's purchases are gone.
        public static void ResetForTests()
        {
            answerPaid = false;
            if (latest != null) foreach (Product p in latest.products.list) p.hasReceipt = false;
        }

        internal class Controller : IStoreController
        {
            readonly IStoreListener listener;

            internal Controller(IStoreListener listener, IEnumerable<Product> registered)
            {
                this.listener = listener;
                products = new ProductCollection();
                foreach (Product p in registered) products.list.Add(new Product(p.definition, p.metadata));
                latest = this;
            }

            public ProductCollection products { get; private set; }

            public void InitiatePurchase(string productId)
            {
                Product product = products.WithID(productId);
                bool paid = answerPaid;
                Debug.Log("UnityPurchasing (stand-in): purchase of " + productId + " answered " + (product != null && paid ? "paid" : "not paid"));
                LaterFrame.Run(() =>
                {
                    if (product == null) listener.OnPurchaseFailed(null, PurchaseFailureReason.ProductUnavailable);
                    else if (!paid) listener.OnPurchaseFailed(product, PurchaseFailureReason.PaymentDeclined);
                    else
                    {
                        // Unity IAP also gives a consumable a receipt when it is bought, one that
                        // is not kept across restarts. This stub sets hasReceipt only for
                        // non-consumables.
                        if (product.definition.type == ProductType.NonConsumable) product.hasReceipt = true;
                        // The returned PurchaseProcessingResult is ignored here, whereas Unity IAP
                        // keeps a Pending purchase open until it is confirmed.
                        listener.ProcessPurchase(new PurchaseEventArgs(product));
                    }
                });
            }
        }
    }
}
