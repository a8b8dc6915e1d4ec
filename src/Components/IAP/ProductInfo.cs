using System;

namespace com.fennenix.components.iap
{
    /// <summary>
    /// One store product as the game shows it. DisplayName and Description are locale keys;
    /// DisplayPrice starts as the catalogue's price and becomes the store's once it answers.
    /// </summary>
    [Serializable]
    public class ProductInfo
    {
        public string ID;
        public string DisplayName;
        public string Description;
        public string DisplayPrice;
        public float Price;
        public string Currency;
        public bool Consumable;
        public bool RemoveAds;
        public bool Show;
        public bool Promotion;
    }

    /// <summary>The product list the store panel shows: the catalogue, with the store's last answers.</summary>
    [Serializable]
    public class CachedProductInfo
    {
        public ProductInfo[] Products;
    }
}
