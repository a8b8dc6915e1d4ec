using System;
using UnityEngine.Advertisements;

namespace com.fennenix.components.ads
{
    /// <summary>
    /// Rewarded videos through Unity Ads. The SDK starts when the module is first asked for.
    /// </summary>
    public class UnityAdsModule
    {
        // The ids of the game's Unity Ads project; the stand-in accepts any.
        const string GameId = "game-id";
        const string RewardedPlacementId = "rewardedVideo";

        static UnityAdsModule instance;

        public static UnityAdsModule GetInstance()
        {
            if (instance == null)
            {
                instance = new UnityAdsModule();
                Advertisement.Initialize(GameId, false);
            }
            return instance;
        }

        public bool IsInited { get { return Advertisement.isInitialized; } }

        public bool IsAvailable { get { return Advertisement.IsReady(RewardedPlacementId); } }

        /// <summary>onOk hears an ad watched to the end, onFail a skipped or failed one; both get args.</summary>
        public void ShowRewardVideoAdvert(Action<object> onOk, Action<object> onFail, object args = null)
        {
            var options = new ShowOptions();
            options.resultCallback = result =>
            {
                Action<object> callback = result == ShowResult.Finished ? onOk : onFail;
                if (callback != null)
                {
                    callback(args);
                }
            };
            Advertisement.Show(RewardedPlacementId, options);
        }
    }
}
