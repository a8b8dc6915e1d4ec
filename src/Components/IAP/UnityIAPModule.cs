/*
 * Reads the product catalogue from a JSON resource when the single, lazily created instance is
 * built, and registers every product with Unity IAP. It hands each purchase answer to one waiting
 * callback. Ownership queries and purchases only work once Init has run and the store has called
 * OnInitialized, which stores the controller. Until then, products count as not owned and
 * purchases fail at once. OnInitialized also replaces the catalogue prices with the store's
 * localized ones.
 */
using System;
using UnityEngine;
using UnityEngine.Purchasing;

namespace com.fennenix.components.iap
{
    /// <summary>
    /// The game's store: registers the catalogue in Resources/Data/IAPCatalogue with Unity IAP and
    /// passes on the store's answers. Ownership is what the store reports (its receipts), nothing
    /// stored by the game.
    /// </summary>
    public class UnityIAPModule : IStoreListener
    {
        /// <summary>
        /// The answer a purchase callback receives; TargetItem is null when the store is not inited
        /// or does not know the product.
        /// </summary>
        public class PurchaseResult
        {
            public bool Succeeded;
            public Product TargetItem;
        }

        const string CataloguePath = "Data/IAPCatalogue.json";

        static UnityIAPModule instance;

        IStoreController controller;
        /// <summary>
        /// Callback of the one purchase under way, or null; TryPurchase refuses a new purchase
        /// while it is set.
        /// </summary>
        Action<PurchaseResult> pendingPurchase;

        public static UnityIAPModule GetInstance()
        {
            // Built on first call, which is when the constructor reads the catalogue.
            return instance ?? (instance = new UnityIAPModule());
        }

        UnityIAPModule()
        {
            CachedProductInfo = JsonUtility.FromJson<CachedProductInfo>(Resources.Load<TextAsset>(CataloguePath).text);
        }

        public CachedProductInfo CachedProductInfo { get; private set; }

        public bool IsInited { get { return controller != null; } }

        /// <summary>
        /// Registers the catalogue with the store; IsInited turns true when the store answers. Once
        /// inited, a second call does nothing.
        /// </summary>
        public void Init()
        {
            if (IsInited)
            {
                return;
            }
            var builder = new ConfigurationBuilder();
            foreach (ProductInfo info in CachedProductInfo.Products)
            {
                // The catalogue's price, name, description and currency go to the store as default
                // metadata; Consumable picks the product type.
                builder.AddProduct(info.ID, info.Consumable ? ProductType.Consumable : ProductType.NonConsumable,
                    new ProductMetadata(info.DisplayPrice, info.DisplayName, info.Description, info.Currency, (decimal)info.Price));
            }
            UnityPurchasing.Initialize(this, builder);
        }

        public bool IsConsumable(string pid)
        {
            ProductInfo info = Find(pid);
            return info != null && info.Consumable;
        }

        public bool AlreadyPurchased(string pid)
        {
            // Before init no product is found, so every product counts as not purchased.
            Product product = IsInited ? controller.products.WithID(pid) : null;
            return product != null && product.hasReceipt;
        }

        public bool HasAdvertRemoved()
        {
            // True when any product flagged RemoveAds has a receipt; false before init.
            return Array.Exists(CachedProductInfo.Products, info => info.RemoveAds && AlreadyPurchased(info.ID));
        }

        /// <summary>
        /// Asks the store to buy pid; onResult hears the store's answer. Without a store, an unknown
        /// product or a purchase already under way, it hears a failure at once.
        /// </summary>
        public void TryPurchase(string pid, Action<PurchaseResult> onResult)
        {
            if (!IsInited || pendingPurchase != null || Find(pid) == null)
            {
                // The failure is reported synchronously, before TryPurchase returns.
                onResult(new PurchaseResult { Succeeded = false, TargetItem = IsInited ? controller.products.WithID(pid) : null });
                return;
            }
            // Stored before the purchase starts, so Answer finds it whenever the store replies.
            pendingPurchase = onResult;
            controller.InitiatePurchase(pid);
        }

        ProductInfo Find(string pid)
        {
            return Array.Find(CachedProductInfo.Products, info => info.ID == pid);
        }

        void Answer(bool succeeded, Product product)
        {
            // Cleared before the callback runs, so the callback may start another purchase; an
            // answer arriving with no callback waiting is dropped.
            Action<PurchaseResult> callback = pendingPurchase;
            pendingPurchase = null;
            if (callback != null)
            {
                callback(new PurchaseResult { Succeeded = succeeded, TargetItem = product });
            }
        }

        void IStoreListener.OnInitialized(IStoreController storeController)
        {
            controller = storeController;
            foreach (ProductInfo info in CachedProductInfo.Products)
            {
                Product product = controller.products.WithID(info.ID);
                if (product != null)
                {
                    // Products the store does not return keep the catalogue's price string.
                    info.DisplayPrice = product.metadata.localizedPriceString;
                }
            }
        }

        void IStoreListener.OnInitializeFailed(InitializationFailureReason error)
        {
            Debug.LogWarning("UnityIAPModule: store unavailable, " + error);
        }

        PurchaseProcessingResult IStoreListener.ProcessPurchase(PurchaseEventArgs e)
        {
            Product product = e.purchasedProduct;
            ProductInfo info = Find(product.definition.id);
            // A product missing from the catalogue is reported with the store's title instead.
            AnalyticsWrapper.IAP(product.definition.id, info != null ? info.DisplayName : product.metadata.localizedTitle,
                product.metadata.localizedPrice, product.metadata.isoCurrencyCode);
            Answer(true, product);
            // Complete tells the store the purchase has been handled.
            return PurchaseProcessingResult.Complete;
        }

        void IStoreListener.OnPurchaseFailed(Product product, PurchaseFailureReason reason)
        {
            Debug.Log("UnityIAPModule: purchase failed, " + reason);
            Answer(false, product);
        }
    }
}
