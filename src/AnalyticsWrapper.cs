/*
 * Sends Unity Analytics custom events for button taps, daily prizes, adverts, gameplay summaries,
 * level outcomes and purchases. Each method builds a string-keyed dictionary and hands it to
 * Analytics.CustomEvent. Numeric inputs are turned into labelled strings such as "level3" or
 * bucketed into bands. Gameplay segment events use Storage flags so each segment is reported at
 * most once.
 */
using System;
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public static class AnalyticsWrapper
{
    /// <summary>
    /// Shared by the ButtonTouch methods: every tap goes out under the single event name
    /// "ButtonTouched", and buttons are told apart only by the "button" value.
    /// </summary>
    static void ButtonTouchAnalytics(string button)
    {
        string eventName = "ButtonTouched";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("button", button);
        Analytics.CustomEvent(eventName, eventData);
    }

    public static void ButtonTouchExtraBalls()
    {
        ButtonTouchAnalytics("Extra Balls");
    }

    public static void ButtonTouchExtraStars()
    {
        ButtonTouchAnalytics("Extra Stars");
    }

    public static void ButtonTouchJokerBall()
    {
        ButtonTouchAnalytics("Joker Ball");
    }

    public static void ButtonTouchRollback()
    {
        ButtonTouchAnalytics("Rollback");
    }

    public static void ButtonTouchRetry()
    {
        ButtonTouchAnalytics("Retry");
    }

    public static void ButtonTouchNext()
    {
        ButtonTouchAnalytics("Next");
    }

    public static void ButtonTouchSkip()
    {
        ButtonTouchAnalytics("Skip");
    }
    public static void ButtonTouchIAP()
    {
        ButtonTouchAnalytics("IAP");
    }
    public static void ButtonTouchRateApp()
    {
        ButtonTouchAnalytics("Rate App");
    }
    public static void ButtonTouchHelp()
    {
        ButtonTouchAnalytics("Help");
    }
    public static void ButtonTouchShare()
    {
        ButtonTouchAnalytics("Share");
    }
    public static void ButtonTouchDailyPrize()
    {
        ButtonTouchAnalytics("DailyPrize");
    }
    public static void ButtonTouchShop()
    {
        ButtonTouchAnalytics("Shop");
    }
    public static void ButtonTouchGamePause()
    {
        ButtonTouchAnalytics("GamePause");
    }
    public static void ButtonTouchLeaderboards()
    {
        ButtonTouchAnalytics("Leaderboards");
    }
    public static void ButtonTouchHome()
    {
        ButtonTouchAnalytics("Home");
    }

    public static void DailyPrizeAnalytics(int result)
    {
        string eventName = "DailyPrizeWon";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        // The integer is prefixed, so a result of 3 is sent as "result3".
        eventData.Add("result", string.Format("result{0}", result));
        Analytics.CustomEvent(eventName, eventData);
    }

    public static void AdvertPlayAnalytics(string id)
    {
        string eventName = "AdvertPlayed";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("play", id);
        Analytics.CustomEvent(eventName, eventData);
    }

    /// <summary>
    /// Buckets a star total: 25 gives "&gt;20", 15 gives "&gt;10", and 10, 0 or a negative number
    /// gives "&lt;=10".
    /// </summary>
    static string ToStarBand(int number)
    {
        if (number > 20)
        {
            return ">20";
        }
        if (number > 10)
        {
            return ">10";
        }
        if (number <= 10)
        {
            return "<=10";
        }
        throw new System.InvalidOperationException();
    }

    /// <summary>
    /// Buckets a retry count: 0 gives "=0", 3 or any negative number gives "&lt;5", 7 gives
    /// "&lt;10", and 12 gives "&gt;=10".
    /// </summary>
    static string ToValidRetryBand(int number)
    {
        if(number  == 0)
        {
            return "=0";
        }
        if (number  < 5)
        {
            return "<5";
        }
        if (number  < 10)
        {
            return "<10";
        }
        if (number  >= 10)
        {
            return ">=10";
        }
        throw new System.InvalidOperationException();
    }
    
    /// <summary>
    /// Reports a segment only once. The flag key is built by formatting kSendingAnalyticFlag with
    /// an id such as "GamePlayA" for segment "A". The flag is saved before sending, so later calls
    /// for that segment send nothing, even with different totals.
    /// </summary>
    public static void GamePlaySegmentAnalytics(string segment, int sumOfStars, int sumOfValidRetries)
    {
        var id = string.Format("GamePlay{0}", segment);
        if (!Storage.Exist(string.Format(Constants.StorageKeys.kSendingAnalyticFlag, id)))
        {
            Storage.Save(string.Format(Constants.StorageKeys.kSendingAnalyticFlag, id), true);
            string eventName = id;
            Dictionary<string, object> eventData = new Dictionary<string, object>();
            eventData.Add("sumOfStars", ToStarBand(sumOfStars));
            eventData.Add("sumOfValidRetries", ToValidRetryBand(sumOfValidRetries));
            Analytics.CustomEvent(eventName, eventData);
        }
    }
    public static void GamePlayAnalytics(int levelUnlocked, int levelProgressed, int ballOwned)
    {
        string eventName = "GamePlayGeneric";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        // Values are sent as labels, so levelUnlocked 4 becomes "level4" and ballOwned 2 becomes
        // "ball2".
        eventData.Add("levelUnlocked", string.Format("level{0}", levelUnlocked));
        eventData.Add("levelProgress", string.Format("level{0}", levelProgressed));
        eventData.Add("ballOwned", string.Format("ball{0}", ballOwned));
        Analytics.CustomEvent(eventName, eventData);
    }

    public static void LevelStatusCompletedAnalytics(LevelID targetLevel)
    {
        // The event name carries the game mode, and the level is sent one-based, so levelIndex 0
        // is reported as "level1".
        string eventName = string.Format("{0}LevelCompleted", targetLevel.gameMode);
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("level", string.Format("level{0}", (targetLevel.levelIndex + 1)));
        Analytics.CustomEvent(eventName, eventData);
    }

    /// <summary>
    /// Same naming and one-based numbering as the completed event, with the suffix LevelSkipped.
    /// </summary>
    public static void LevelStatusSkippedAnalytics(LevelID targetLevel)
    {
        string eventName = string.Format("{0}LevelSkipped", targetLevel.gameMode);
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("level", string.Format("level{0}", (targetLevel.levelIndex + 1)));
        Analytics.CustomEvent(eventName, eventData);
    }

    /// <summary>
    /// Amount and currency go only to Analytics.Transaction; the custom event carries just the
    /// product id and display name.
    /// </summary>
    public static void IAP(string pid, string displayName, decimal amount, string currency)
    {
        Analytics.Transaction(pid, amount, currency);

        string eventName = "InAppPurchased";
        Dictionary<string, object> eventData = new Dictionary<string, object>();
        eventData.Add("pid", pid);
        eventData.Add("displayName", displayName);
        Analytics.CustomEvent(eventName, eventData);
    }
}
