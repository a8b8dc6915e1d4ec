// Stand-in for Unity Ads (UnityEngine.Advertisements): initialises a frame later, then reports every placement ready and,
// a frame or more after Show, reports the ad watched to the end. Nothing is shown.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isInitialized { get; private set; }

        public static void Initialize(string gameId, bool testMode)
        {
            Debug.Log("Advertisement (stand-in): initialize " + gameId);
            LaterFrame.Run(() => isInitialized = true);
        }

        public static bool IsReady(string placementId) { return isInitialized; }

        public static void Show(string placementId, ShowOptions showOptions)
        {
            Debug.Log("Advertisement (stand-in): show " + placementId);
            ShowResult result = IsReady(placementId) ? ShowResult.Finished : ShowResult.Failed;
            LaterFrame.Run(() => { if (showOptions != null && showOptions.resultCallback != null) showOptions.resultCallback(result); });
        }
    }
}
