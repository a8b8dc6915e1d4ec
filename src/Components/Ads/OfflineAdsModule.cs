using UnityEngine;

namespace com.fennenix.components.ads
{
    /// <summary>
    /// The game's own house ads: a banner and an interstitial (each with UIBannerAD), made from the
    /// prefab Resources/Prefabs/Ads/HouseAds, kept across scenes and hidden until asked for.
    /// </summary>
    public class OfflineAdsModule
    {
        const string PrefabPath = "Prefabs/Ads/HouseAds";

        static OfflineAdsModule instance;

        GameObject root;

        public static OfflineAdsModule GetInstance()
        {
            if (instance == null)
            {
                instance = new OfflineAdsModule();
            }
            if (instance.root == null)
            {
                instance.Build();
            }
            return instance;
        }

        public GameObject BannerObject { get; private set; }

        public GameObject InterstitialAdvertObject { get; private set; }

        void Build()
        {
            root = (GameObject)Object.Instantiate(Resources.Load(PrefabPath));
            root.name = "HouseAds";
            Object.DontDestroyOnLoad(root);
            BannerObject = root.transform.Find("Banner").gameObject;
            InterstitialAdvertObject = root.transform.Find("Interstitial").gameObject;
        }
    }
}
