/*
 * Wraps Appodeal's rewarded and skippable videos behind one shared instance. Each Show stores its
 * callbacks and args in the fields for that ad kind, and Closed resolves them once: either at
 * once, when the ad cannot show, or when Appodeal reports the close to the listener methods. Init
 * must run first, or every Show fails straight away.
 */
using System;
using AppodealAds.Unity.Api;
using AppodealAds.Unity.Common;

namespace com.fennenix.components.ads
{
    /// <summary>
    /// Rewarded and skippable videos through Appodeal. One request at a time: the callbacks of the
    /// last Show hear how that ad closed.
    /// </summary>
    public class AppodealAdsModule : IRewardedVideoAdListener, ISkippableVideoAdListener
    {
        // The game's Appodeal app key; the stand-in accepts any.
        const string AppKey = "game-app-key";

        static AppodealAdsModule instance;

        /// <summary>
        /// Pending callbacks per ad kind; a second Show before the close overwrites them, so the
        /// earlier caller hears nothing.
        /// </summary>
        Action<object> onRewardOk, onRewardFail, onSkippableOk, onSkippableFail;
        object rewardArgs, skippableArgs;

        public static AppodealAdsModule GetInstance()
        {
            return instance ?? (instance = new AppodealAdsModule());
        }

        public bool IsInited { get; private set; }

        /// <summary>
        /// Checks only the rewarded video, not the skippable one.
        /// </summary>
        public bool IsAvailable { get { return IsInited && Appodeal.isLoaded(Appodeal.REWARDED_VIDEO); } }

        public void Init()
        {
            Appodeal.setRewardedVideoCallbacks(this);
            Appodeal.setSkippableVideoCallbacks(this);
            Appodeal.initialize(AppKey, Appodeal.REWARDED_VIDEO | Appodeal.SKIPPABLE_VIDEO);
            IsInited = true;
        }

        /// <summary>onOk hears an ad watched to the end, onFail one that was not or could not show.</summary>
        public void ShowRewardVideoAdvert(Action<object> onOk, Action<object> onFail, object args = null)
        {
            onRewardOk = onOk;
            onRewardFail = onFail;
            rewardArgs = args;
            // Not initialised or refused by Appodeal: onFail runs synchronously, before Show
            // returns.
            if (!IsInited || !Appodeal.show(Appodeal.REWARDED_VIDEO))
            {
                Closed(ref onRewardOk, ref onRewardFail, rewardArgs, false);
            }
        }

        public void ShowSkippableVideoAdvert(Action<object> onOk, Action<object> onFail, object args = null)
        {
            onSkippableOk = onOk;
            onSkippableFail = onFail;
            skippableArgs = args;
            if (!IsInited || !Appodeal.show(Appodeal.SKIPPABLE_VIDEO))
            {
                Closed(ref onSkippableOk, ref onSkippableFail, skippableArgs, false);
            }
        }

        /// <summary>
        /// Passed by ref so one method clears either kind's fields. Both are cleared before the
        /// call, so a callback that shows again keeps its new callbacks, and a repeated close finds
        /// none and does nothing.
        /// </summary>
        static void Closed(ref Action<object> onOk, ref Action<object> onFail, object args, bool finished)
        {
            // For example, finished true runs onOk(args), and false runs onFail(args).
            Action<object> callback = finished ? onOk : onFail;
            onOk = null;
            onFail = null;
            if (callback != null)
            {
                callback(args);
            }
        }

        void IRewardedVideoAdListener.onRewardedVideoClosed(bool finished)
        {
            Closed(ref onRewardOk, ref onRewardFail, rewardArgs, finished);
        }

        void ISkippableVideoAdListener.onSkippableVideoClosed(bool finished)
        {
            Closed(ref onSkippableOk, ref onSkippableFail, skippableArgs, finished);
        }
    }
}
