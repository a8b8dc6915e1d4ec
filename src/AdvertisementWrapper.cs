/*
 * Routes advert requests to ad modules behind static entry points. Reward videos try Appodeal
 * first and fall back to Unity Ads. Interstitials show an offline panel once, then Appodeal
 * skippable videos, and banners toggle an offline banner object. Init must run first, since it
 * loads the localised messages and initialises the Appodeal module. LastErrorMessage is shared
 * state that each reward request resets and that the failure path may fill for the caller to read.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using com.fennenix.components.ads;

public static class AdvertisementWrapper
{
    public static string LastErrorMessage;
    public static string GenericRewardVideoErrorMessage;
    public static string RewardVideoNotAvailableMessage;

    /// <summary>
    /// Starts at DateTime's default minimum, so the first reward request always passes the
    /// two-second guard.
    /// </summary>
    private static DateTime lastRewardVideoPlayedTime;

    public static void Init()
    {
        LastErrorMessage = string.Empty;

        var text = LocalisedText.GetInstance();
        GenericRewardVideoErrorMessage = text["RewardVideoError"];
        RewardVideoNotAvailableMessage = text["NoRewardAdsAvailable"];

        UnityAdsModule.GetInstance();
        var modAppodeal = AppodealAdsModule.GetInstance();
        modAppodeal.Init();
    }

    public static void ShowRewardVideoAdvert(Action<object> onSucceededAction, Action<object> onFailedAction, object args = null)
    {
        LastErrorMessage = string.Empty;

        //safety, cause Appodeal call back get called too fast
        if ((DateTime.Now - lastRewardVideoPlayedTime).TotalSeconds < 2.0)
        {
            LastErrorMessage = null;
            onFailedAction.Invoke(args);
            return;
        }
        // The time is stamped before any availability check, so even a request that ends in
        // failure opens a new two-second window. A second call 1.5 s later goes straight to
        // onFailedAction.
        lastRewardVideoPlayedTime = DateTime.Now;

        Action<object> unityVideoAction = (obj) =>
        {
            var modUnity = UnityAdsModule.GetInstance();

            if (modUnity.IsInited && modUnity.IsAvailable)
            {
                modUnity.ShowRewardVideoAdvert(onSucceededAction, onFailedAction, args);
            }
            else
            {
                LastErrorMessage = RewardVideoNotAvailableMessage;
                onFailedAction.Invoke(args);
            }
        };


        Action<object> main = obj =>
        {
            var modAppodeal = AppodealAdsModule.GetInstance();
            if (modAppodeal.IsInited && modAppodeal.IsAvailable)
            {
                // Passing unityVideoAction as Appodeal's failure callback makes an Appodeal
                // failure fall through to Unity Ads rather than straight to the caller.
                modAppodeal.ShowRewardVideoAdvert(onSucceededAction, unityVideoAction, args);
            }
            else
            {
                unityVideoAction.Invoke(args);
            }
        };
        // Both lambdas ignore their parameter and use the captured args, so null is enough here.
        main(null);
    }

    public static void ShowBannerAdvert()
    {
        var mod = OfflineAdsModule.GetInstance();
        mod.BannerObject.SetActive(true);
    }

    public static void HideBannderAdvert()
    {
        var mod = OfflineAdsModule.GetInstance();
        mod.BannerObject.SetActive(false);
    }

    public static bool OptOutPromotingRemoveAds { get; set; }

    public static int InterstitialCount { get; private set; }
    public static void ShowInterstitialAdvert()
    {
        // Only the first interstitial of each run checks the stored flag. The flag is saved before
        // showing, so the offline panel appears at most once for as long as storage keeps it.
        if (InterstitialCount == 0)
        {
            //show offline first
            if (!Storage.Exist("Tips01.Flag"))
            {
                Storage.Save("Tips01.Flag", true);

                var offlineMod = OfflineAdsModule.GetInstance();
                offlineMod.InterstitialAdvertObject.SetActive(true);
                offlineMod.InterstitialAdvertObject.GetComponent<UIBannerAD>().EnableClose();
            }
            else
            {
                var mod = AppodealAdsModule.GetInstance();
                mod.ShowSkippableVideoAdvert(null, null);
            }
        }
        else
        {
            var mod = AppodealAdsModule.GetInstance();
            mod.ShowSkippableVideoAdvert(null, null);
        }
        InterstitialCount++;
    }
}
