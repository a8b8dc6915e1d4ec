// Stand-in for the Appodeal Unity plugin (AppodealAds.Unity.Api and .Common): ad types load a frame after initialize and
// stay ready; a frame or more after show, the ad's listener hears it closed, watched to the end. Nothing is shown.
using System;
using AppodealAds.Unity.Common;
using UnityEngine;

namespace AppodealAds.Unity.Common
{
    public interface IRewardedVideoAdListener
    {
        void onRewardedVideoClosed(bool finished);
    }

    public interface ISkippableVideoAdListener
    {
        void onSkippableVideoClosed(bool finished);
    }
}

namespace AppodealAds.Unity.Api
{
    public static class Appodeal
    {
        public const int SKIPPABLE_VIDEO = 2;
        public const int REWARDED_VIDEO = 128;

        static int loaded;
        static IRewardedVideoAdListener rewardedListener;
        static ISkippableVideoAdListener skippableListener;

        public static void initialize(string appKey, int adTypes)
        {
            Debug.Log("Appodeal (stand-in): initialize " + appKey);
            LaterFrame.Run(() => loaded |= adTypes);
        }

        public static void setRewardedVideoCallbacks(IRewardedVideoAdListener listener) { rewardedListener = listener; }

        public static void setSkippableVideoCallbacks(ISkippableVideoAdListener listener) { skippableListener = listener; }

        public static bool isLoaded(int adTypes) { return adTypes != 0 && (loaded & adTypes) == adTypes; }

        public static bool show(int adTypes)
        {
            if (!isLoaded(adTypes)) return false;
            Debug.Log("Appodeal (stand-in): show " + adTypes);
            LaterFrame.Run(() =>
            {
                if ((adTypes & REWARDED_VIDEO) != 0 && rewardedListener != null) rewardedListener.onRewardedVideoClosed(true);
                if ((adTypes & SKIPPABLE_VIDEO) != 0 && skippableListener != null) skippableListener.onSkippableVideoClosed(true);
            });
            return true;
        }
    }
}
