/*
 * Tracks the running score, the best score and star counts for the current level, and the hit
 * combo chain. It also drives the score texts and star panels. It subscribes to every event id at
 * Start, and OnIncomingEvent sends each event to a handler through a dictionary that InitEvents
 * fills on first use. Score gains change currentScore at once, but reach the display step by step
 * through a queue that a coroutine drains. On level start it registers with CareTaker, which lets
 * its state be snapshotted and restored through ScoreMemento.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

using MementoPattern;

using Vectrosity;

public class ScoreManager : MonoBehaviour, MementoPattern.IOriginator, IEventListener
{
    [SerializeField]
    MessageManager messaging = null;

    [SerializeField]
    PurchaseManager purchaseManager = null;

    [SerializeField]
    UIText[] scoreText = null;

    [SerializeField]
    UIText[] bestScore = null;

    [SerializeField]
    StarPanel[] starPanels = null;

    [SerializeField]
    ScoreTypesDictionary scoreTypes = new ScoreTypesDictionary ();

    [SerializeField]
    ScoreChainDictionary chainComboScores = new ScoreChainDictionary ();

    [SerializeField]
    int defaultScoreUnit = 100;

    [SerializeField]
    int defaultComboUnit = 50;

    [SerializeField]
    Color starColour = Color.white;

    [SerializeField]
    Color starEmptyColour = Color.gray;

    [SerializeField]
    bool countStarsDownDynamically = false;

    /// <summary>
    /// Counts consecutive successful hits. OnHitSuccess raises it after scoring, so the first hit
    /// of a chain is scored at 0. OnHitFail, Clear and a memento revert reset or restore it.
    /// </summary>
    int comboChainCount = 0;

    [SerializeField]
    MessageQueue scoreAdditionMessageQueue = null;

    /// <summary>
    /// Maps event ids to handlers. It stays empty until the first incoming event makes InitEvents
    /// fill it.
    /// </summary>
    Dictionary<Events, Action<EventData>> eventActions = new Dictionary<Events, Action<EventData>> ();

    /// <summary>
    /// Set by event handlers and consumed in Update, so the star progress is recomputed on the next
    /// frame instead of inside the event call.
    /// </summary>
    bool scheduleProgressUpdate = false;

    /// <summary>
    /// Holds pending score increments for the display. currentScore already includes them, while
    /// currentDisplayedScore catches up one entry at a time.
    /// </summary>
    Queue<int> scoreAdditionsQueue = new Queue<int> ();

    [SerializeField]
    float scoreAdditionsDelay = 0.25f;

    bool isScoreAdditionsCoroutineActive = false;

    public PurchaseManager PurchaseManager
    {
        get
        {
            return purchaseManager;
        }
    }

    public int ComboChainCount
    {
        get
        {
            return comboChainCount;
        }
    }

    public Color StarColour
    {
        get
        {
            return starColour;
        }
    }

    public Color StarColourEmpty
    {
        get
        {
            return starEmptyColour;
        }
    }

    LevelID currentLevel;

    int currentBestScore = 0;
    int currentScore = 0;
    /// <summary>
    /// The value shown in the score texts. It lags behind currentScore while queued additions are
    /// being shown.
    /// </summary>
    int currentDisplayedScore = 0;
    int currentBestStarCount = 0;
    
    public int CurrentBestScore
    {
        get
        {
            return currentBestScore;
        }
    }

    public int CurrentScore
    {
        get
        {
            return currentScore;
        }
    }

    public int CurrentDisplayedScore
    {
        get
        {
            return currentDisplayedScore;
        }
    }

    public int CurrentBestStarCount
    {
        get
        {
            return currentBestStarCount;
        }
    }

    public int CurrentLevelStarCount
    {
        get
        {
            // Reads the first panel only, so at least one star panel must be assigned.
            return starPanels [ 0 ].GetStarCount ();
        }
    }

    public int DefaultScoreUnit
    {
        get
        {
            return defaultScoreUnit;
        }
    }

    void Start ()
    {
        // Keeps the base score unit at least 1 before any GetScore call uses it.
        if ( defaultScoreUnit < 1 )
            defaultScoreUnit = 1;

        // Listens to every event id from 0 up to kCount. Events that have no entry in eventActions
        // are ignored later.
        for ( int i = 0; i < Helper.ToInt ( Events.kCount ); ++i )
        {
            Events eventID = Helper.ToEventID ( i );

            Messenger.AddListener ( this, eventID );
        }

        SetStarColours ( ref starColour, ref starEmptyColour );
    }

    public void SetStarColours ( ref Color starColour, ref Color starEmptyColour )
    {
        for ( int i = 0; i < starPanels.Length; ++i )
        {
            starPanels [ i ].SetStarColour ( ref starColour );
            starPanels [ i ].SetStarColourEmpty ( ref starEmptyColour );
        }
    }

    /// <summary>
    /// Undoes both registrations, the CareTaker one from OnLevelStart and the Messenger one from
    /// Start.
    /// </summary>
    void OnDestroy ()
    {
        CareTaker.DeRegisterOriginator ( this );
        Messenger.RemoveListener ( this );
    }

    /// <summary>
    /// Sums the saved scores of the unlocked levels among the preloaded saves. A missing or locked
    /// save adds nothing.
    /// </summary>
    public int AccumulatedScore
    {
        get
        {
            int total = 0;

            for ( int i = 0; i < LevelManager.LevelSavesCount; ++i )
            {
                LevelManager.LevelSaveData lsd = LevelManager.GetPreloadedLevelSave ( i );

                if ( lsd != null && lsd.Unlocked == true )
                {
                    total += lsd.Score;
                }
            }

            return total;
        }
    }

    /// <summary>
    /// Returns 0 when the save is missing or the level is locked.
    /// </summary>
    public int GetBestScoreOf ( int levelIndex )
    {
        int val = 0;

        LevelManager.LevelSaveData lsd = LevelManager.GetPreloadedLevelSave ( levelIndex );

        if ( lsd != null && lsd.Unlocked == true )
        {
            val = lsd.Score;
        }

        return val;
    }

    /// <summary>
    /// Raises currentScore at once and queues the same amount for the animated display.
    /// </summary>
    private void AddToScore ( int val )
    {
        currentScore += val;

        UpdateScoreText ( val, true );
    }

    /// <summary>
    /// Shows the value at once, not queued, which also sets currentDisplayedScore.
    /// </summary>
    private void SetScore ( int val )
    {
        currentScore = val;

        UpdateScoreText ( currentScore );
    }

    /// <summary>
    /// Only raises the best score. With best 500, a value of 400 leaves it unchanged and returns
    /// false. A value of 600 updates the text and returns true.
    /// </summary>
    private bool SetBestScore ( int val )
    {
        if ( val > currentBestScore )
        {
            currentBestScore = val;

            UpdateBestScoreText ( currentBestScore );

            return true;
        }

        return false;
    }

    /// <summary>
    /// Same rule as SetBestScore: the value is kept only if higher, and the result says whether it
    /// changed.
    /// </summary>
    private bool SetBestStarCount ( int val )
    {
        if ( val > currentBestStarCount )
        {
            currentBestStarCount = val;

            return true;
        }

        return false;
    }

    /// <summary>
    /// Number of targets hit so far: the desired target total minus those still remaining.
    /// </summary>
    private int GetScore ()
    {
        return ( PotionaryGame.Get.TotalDesiredTargetCount - PotionaryGame.Get.RemainingTargetCount );
    }

    /// <summary>
    /// Applies the loaded save only if it belongs to the current level's index and game mode.
    /// </summary>
    private void UpdateBestScores ()
    {
        LevelManager.LevelSaveData lsd = LevelManager.LoadLevelSave ( currentLevel );

        if ( AssertLevelData ( lsd, currentLevel ) == true )
        {
            SetBestScore ( lsd.Score );
            SetBestStarCount ( lsd.Stars );
        }
    }

    private void UpdateScoreTextItems ( int val, UIText[] textItems )
    {
        if ( textItems != null )
        {
            for ( int i = 0; i < textItems.Length; ++i )
            {
                if ( textItems [ i ] != null )
                {
                    textItems [ i ].SetText ( val.ToString () );
                }
            }
        }
    }

    private void UpdateBestScoreText ( int val )
    {
        UpdateScoreTextItems ( val, bestScore );
    }

    /// <summary>
    /// Waits one fixed update, then shows one queued increment every scoreAdditionsDelay seconds.
    /// For example, with 100 and 50 queued and a delay of 0.25, the text rises by 100 after 0.25 s
    /// and by 50 after 0.5 s.
    /// </summary>
    public IEnumerator UpdateScoreTextDelayed ()
    {
        yield return new WaitForFixedUpdate ();

        isScoreAdditionsCoroutineActive = true;

        while ( scoreAdditionsQueue.Count > 0 )
        {
            yield return new WaitForSeconds ( scoreAdditionsDelay );

            // The queue is checked again after the wait because Clear may have emptied it
            // meanwhile.
            if ( scoreAdditionsQueue.Count > 0 )
            {
                int val = scoreAdditionsQueue.Dequeue ();

                currentDisplayedScore += val;

                UpdateScoreTextItems ( currentDisplayedScore, scoreText );
            }
        }

        isScoreAdditionsCoroutineActive = false;
    }

    /// <summary>
    /// Shows the full currentScore in the texts at once instead of waiting for the queued steps.
    /// </summary>
    public void AddAllRemainingScoreAdditions ()
    {
        UpdateScoreTextItems ( currentScore, scoreText );
    }

    /// <summary>
    /// Queued mode adds val as an increment and starts the coroutine if it is not running. Direct
    /// mode shows val as the absolute score.
    /// </summary>
    private void UpdateScoreText ( int val, bool queue = false )
    {
        if ( queue == true )
        {
            scoreAdditionsQueue.Enqueue ( val );

            if ( isScoreAdditionsCoroutineActive == false )
            {
                StartCoroutine ( UpdateScoreTextDelayed () );
            }
        }
        else
        {
            UpdateScoreTextItems ( val, scoreText );

            currentDisplayedScore = val;
        }
    }

    /// <summary>
    /// Computes a 0 to 1 star fill for all panels. leftOverBallCount excludes balls gained from
    /// power-ups. In dynamic mode the balls beyond the remaining targets count. For example, 8 left
    /// minus 3 targets gives 5, which is at least extraBallCount 5, so the fill is 1.0. 6 minus 3
    /// gives 3, divided by a TotalExtraBallCount of 5, so 0.6. A negative count stays 0. Otherwise
    /// the fill is leftOver divided by extraBallCount.
    /// </summary>
    private void UpdateProgress ()
    {
        int leftOverBallCount = PotionaryGame.Get.LeftOverBallCount - PotionaryGame.Get.PowerUpExtraBallCount;
        int extraBallCount = PotionaryGame.Get.Level.ExtraBallCount;
        int remainingTargetCount = PotionaryGame.Get.RemainingTargetCount;
        int starCountBallCount = leftOverBallCount - remainingTargetCount;

        float normaliseResult = 0.0f;

        if ( countStarsDownDynamically == true )
        {
            if ( starCountBallCount >= extraBallCount )
            {
                normaliseResult = 1.0f;
            }
            else if ( starCountBallCount >= 0 )
            {
                normaliseResult = starCountBallCount / ( float ) PotionaryGame.Get.TotalExtraBallCount;
            }
        }
        else
        {
            normaliseResult = leftOverBallCount / ( float ) extraBallCount;
        }

        for ( int i = 0; i < starPanels.Length; ++i )
        {
            StarPanel sp = starPanels [ i ];

            sp.SetStarCount ( normaliseResult );
        }
    }

    public void ClearMessages ()
    {
        if ( scoreAdditionMessageQueue != null )
        {
            scoreAdditionMessageQueue.ClearMessageQueue ();
        }

        if ( messaging != null )
        {
            messaging.ClearMessages ();
        }
    }

    /// <summary>
    /// Resets the per-level state, including the best score and best star count, and fills every
    /// star panel back to 1.0.
    /// </summary>
    public void Clear ()
    {
        if ( scoreAdditionMessageQueue != null )
        {
            scoreAdditionMessageQueue.ClearMessageQueue ();
        }

        // Drops the queued display steps too, so none is added to the zero shown.
        scoreAdditionsQueue.Clear ();

        SetScore ( 0 );

        currentBestScore = 0;

        UpdateBestScoreText ( currentBestScore );

        currentBestStarCount = 0;

        comboChainCount = 0;

        for ( int i = 0; i < starPanels.Length; ++i )
        {
            StarPanel sp = starPanels [ i ];

            sp.SetStarCount ( 1.0f );
        }
    }

    /// <summary>
    /// Overload that matches Action&lt;EventData&gt;, so several events in eventActions can map to
    /// Clear directly.
    /// </summary>
    public void Clear ( EventData data )
    {
        Clear ();
    }

    /// <summary>
    /// Star totals are refreshed after the purchase data is erased, so the panels show the erased
    /// total.
    /// </summary>
    public void EraseScoreData ()
    {
        purchaseManager.EraseData ();

        UpdateTotalStars ();

        Clear ();

        SetBestScore ( 0 );
        SetBestStarCount ( 0 );
    }

    /// <summary>
    /// The save must be non-null. It matches only when both the level index and the game mode are
    /// equal.
    /// </summary>
    private static bool AssertLevelData ( LevelManager.LevelSaveData lsd, LevelID levelIndex )
    {
        return ( lsd.LevelIndex == levelIndex.levelIndex && lsd.GameMode == levelIndex.gameMode );
    }

    public int GetSwishScore ()
    {
        return GetScore ( "Swish" );
    }

    public int GetPassThroughScore ()
    {
        return GetScore ( "PassBlocker" );
    }

    public int GetReboundScore ()
    {
        return GetScore ( "Rebound" );
    }

    public int GetDefaultScore ()
    {
        return GetScore ( "Default" );
    }

    /// <summary>
    /// The base unit times the multiplier stored for the key, rounded. A missing key keeps the
    /// multiplier at 1. With unit 100 and a Swish factor of 2.5 the result is 250.
    /// </summary>
    private int GetScore ( string getValue )
    {
        int baseValue = defaultScoreUnit;

        float multiplier = 1.0f;
        float typeLookup = 1.0f;

        if ( scoreTypes.TryGetValue ( getValue, out typeLookup ) )
        {
            multiplier = typeLookup;
        }

        return Mathf.RoundToInt ( baseValue * multiplier );
    }

    /// <summary>
    /// Succeeds only when the current chain length is a key in chainComboScores. On failure val is
    /// left at 0 by TryGetValue.
    /// </summary>
    public bool TestForComboMileStone ( out int val )
    {
        if ( chainComboScores.TryGetValue ( comboChainCount, out val ) )
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// The swish, pass-through and rebound tests are independent, so one hit can score several of
    /// them. The default score is used only when none applies.
    /// </summary>
    public void OnHitSuccess ( BallHistory hist )
    {
        if ( hist != null )
        {
            bool hasWon = false;

            if ( GamePlayConditionManager.TestForSwishPublic ( hist ) == true )
            {
                GamePlayStatistics.GetInstance ().ChallengeModeLifetime.Swished++;

                AddToScore ( GetSwishScore () );

                hasWon = true;
            }

            if ( GamePlayConditionManager.TestForPassThroughBlocker ( hist ) == true )
            {
                GamePlayStatistics.GetInstance ().ChallengeModeLifetime.BlockerPassedThrough++;

                AddToScore ( GetPassThroughScore () );

                hasWon = true;
            }

            if ( GamePlayConditionManager.TestForLuck ( hist ) == true )
            {
                AddToScore ( GetReboundScore () );

                hasWon = true;
            }

            if ( hasWon == false )
            {
                AddToScore ( GetDefaultScore () );

                hasWon = true;
            }

            int val = 0;

            // A milestone bonus replaces the default combo unit. For example, with a chain of 2,
            // no milestone and defaultComboUnit 50, the hit adds 50, shows "x50" and "x2", and the
            // chain becomes 3.
            if ( TestForComboMileStone ( out val ) )
            {
                AddToScore ( val );

                string scoremessage = "x" + val.ToString ();
                string chainmessage = "x" + comboChainCount.ToString ();

                MessageManager.DisplayMessage ( scoremessage, Constants.UIMessageBehaviours.kGamePopupChainScore, scoreAdditionMessageQueue, MessageQueue.UIMessageSizes.kNormal, -2 );

                MessageManager.DisplayMessage ( chainmessage, Constants.UIMessageBehaviours.kGamePopupChain, scoreAdditionMessageQueue, MessageQueue.UIMessageSizes.kNormal, -2 );
            }

            else if ( comboChainCount > 0 )
            {
                val = defaultComboUnit;

                AddToScore ( val );

                string scoremessage = "x" + val.ToString ();
                string chainmessage = "x" + comboChainCount.ToString ();

                MessageManager.DisplayMessage ( scoremessage, Constants.UIMessageBehaviours.kGamePopupChainScore, scoreAdditionMessageQueue, MessageQueue.UIMessageSizes.kNormal, -2 );

                MessageManager.DisplayMessage ( chainmessage, Constants.UIMessageBehaviours.kGamePopupChain, scoreAdditionMessageQueue, MessageQueue.UIMessageSizes.kNormal, -2 );
            }

            ++comboChainCount;
        }

        // This runs even when hist is null. In non-dynamic mode the stars are only updated through
        // events and on a win.
        if ( countStarsDownDynamically == true )
        {
            UpdateProgress ();
        }
    }

    /// <summary>
    /// Any miss breaks the combo, so the next success starts again from 0.
    /// </summary>
    public void OnHitFail ( BallHistory data )
    {
        comboChainCount = 0;

        if ( countStarsDownDynamically == true )
        {
            UpdateProgress ();
        }
    }

    /// <summary>
    /// Handles at most one scheduled progress update per frame, however many events set the flag.
    /// </summary>
    void Update ()
    {
        if ( scheduleProgressUpdate == true )
        {
            UpdateProgress ();

            scheduleProgressUpdate = false;
        }
    }

    public void UpdateTotalStars ( int amount )
    {
        for ( int i = 0; i < starPanels.Length; ++i )
        {
            StarPanel sp = starPanels [ i ];

            sp.SetTotalStarCount ( amount );
        }
    }

    /// <summary>
    /// Does nothing when no star currency is assigned.
    /// </summary>
    public void UpdateTotalStars ()
    {
        if ( purchaseManager.starCurrency != null )
        {
            UpdateTotalStars ( purchaseManager.starCurrency.GetTotal () );
        }
    }

    /// <summary>
    /// Determine whether this product/level/power-up has any conditions.
    /// </summary>
    /// <returns><c>true</c> if it should become unlocked; otherwise, <c>false</c>.</returns>
    public bool ShouldBeUnlocked ( ProductScriptableObject cost )
    {
        // AND mode starts from true and requires every enabled condition. With none enabled it
        // stays true. Example: star cost 10 enabled and a level condition with index -1 enabled
        // gives false, because the cost is above 0.
        if ( cost.ANDCostCategories == true )
        {
            bool shouldUnlock = true;

            if ( cost.useStarCost == true )
            {
                shouldUnlock &= cost.starCost <= 0;
            }

            if ( cost.useUnlockLevelCompletionIndex == true )
            {
                shouldUnlock &= ( cost.unlockLevelCompletionIndex.levelIndex == -1 || PotionaryGame.IsLevelCompleted ( cost.unlockLevelCompletionIndex ) == true );
            }

            if ( cost.useTotalUnlockedLevelCount == true )
            {
                shouldUnlock &= cost.totalUnlockedLevelCount <= ( string.IsNullOrEmpty ( cost.gameModeRestriction ) == true ? LevelManager.GetCompletedLevelCount () : LevelManager.GetCompletedLevelCount ( cost.gameModeRestriction ) );
            }

            shouldUnlock &= cost.useAsPrizeWheelUnlockable == false;

            return shouldUnlock;
        }
        else
        {
            // OR mode starts as true only if no condition is enabled, and otherwise needs at least
            // one enabled condition to hold. Using the same example, the -1 level index alone
            // makes it true.
            bool shouldUnlock = !cost.useStarCost && !cost.useUnlockLevelCompletionIndex && !cost.useTotalUnlockedLevelCount;

            if ( cost.useStarCost == true )
            {
                shouldUnlock |= ( cost.starCost <= 0 );
            }

            if ( cost.useUnlockLevelCompletionIndex == true )
            {
                shouldUnlock |= ( cost.unlockLevelCompletionIndex.levelIndex == -1 || PotionaryGame.IsLevelCompleted ( cost.unlockLevelCompletionIndex ) == true );
            }

            if ( cost.useTotalUnlockedLevelCount == true )
            {
                shouldUnlock |= ( cost.totalUnlockedLevelCount <= ( string.IsNullOrEmpty ( cost.gameModeRestriction ) == true ? LevelManager.GetCompletedLevelCount () : LevelManager.GetCompletedLevelCount ( cost.gameModeRestriction ) ) );
            }

            // In both modes the prize-wheel flag overrides the result to false.
            shouldUnlock &= cost.useAsPrizeWheelUnlockable == false;

            return shouldUnlock;
        }
    }

    /// <summary>
    /// Builds a key such as "Star.5" from the key "5".
    /// </summary>
    static string CreateStarSaveString ( string key )
    {
        return string.Format ( "{0}{1}{2}", "Star", ".", key );
    }

    void OnLevelSelect ( EventData data )
    {
        Clear ();
    }

    /// <summary>
    /// Accepts null data. In every case it schedules a progress update for the next frame.
    /// </summary>
    void OnStarsRequest ( EventData data )
    {
        if ( data != null )
        {
            PowerUpID powup = data.GetData<PowerUpID> ();

            if ( powup == PowerUpID.kExtraStars )
            {

            }
        }

        scheduleProgressUpdate = true;
    }

    void OnGameOver ( EventData data )
    {
    }

    void OnGameLose ( EventData data )
    {
        for ( int i = 0; i < starPanels.Length; ++i )
        {
            StarPanel sp = starPanels [ i ];

            sp.Reset ( false );
        }
    }

    /// <summary>
    /// Star progress is recomputed first, so CurrentLevelStarCount reflects the final ball counts.
    /// </summary>
    void OnGameWin ( EventData data )
    {
        UpdateProgress ();

        SetBestScore ( currentScore );

        // Only newly earned stars are paid out. This must run before SetBestStarCount below raises
        // the best. For example, 3 stars now against a best of 1 pays 2, or 4 while the
        // double-star timestamp has not yet expired by the server clock.
        int starRankImprovement = CurrentLevelStarCount - CurrentBestStarCount;

        if ( starRankImprovement > 0 && purchaseManager.starCurrency != null )
        {
            bool isDoubleStars = false;

            if ( Storage.Exist ( Constants.StorageKeys.kDoubleStarTimestamp ) == true )
            {
                DateTime revokeDate = SecureTimestamp.GetExpiredAt ( ( ulong ) Storage.Load ( Constants.StorageKeys.kDoubleStarTimestamp ) );

                if ( ServerClock.GetInstance ().Now < revokeDate )
                {
                    isDoubleStars = true;
                }
            }

            // Prevent Star Farming by the Q/A Team and Benevolent Cheaters
            int newTotal = ( PotionaryGame.Get.DemoMode == false ? purchaseManager.starCurrency.AddAmount ( isDoubleStars == true ? starRankImprovement * 2 : starRankImprovement, null ) : 0 );

            UpdateTotalStars ( newTotal );
        }

        if ( PotionaryGame.Get.DemoMode == false )
        {
            GamePlayStatistics stats = GamePlayStatistics.GetInstance ();

            // Lifetime statistics change, and are saved, only when the level's best star count
            // improves. The per-level entries are updated only for the "Challenge" mode.
            if ( SetBestStarCount ( CurrentLevelStarCount ) )
            {
                if ( currentLevel.gameMode == "Challenge" )
                {
                    ++stats.ChallengeModeLifetime.LevelValidRetryCount [ currentLevel.levelIndex ];

					stats.ChallengeModeLifetime.LevelResult [ currentLevel.levelIndex ] = CurrentLevelStarCount;
                }

                stats.Save ();
            }
        }
    }

    /// <summary>
    /// The event data must carry a LevelID. The best values are then loaded from that level's save.
    /// </summary>
    void OnLevelStart ( EventData data )
    {
        CareTaker.RegisterOriginator ( this );

        LevelID lvlInfo = data.GetData<LevelID> ();

        currentLevel = lvlInfo;

        UpdateBestScores ();
    }

    void ProgressUpdate ( EventData data )
    {
        scheduleProgressUpdate = true;
    }

    /// <summary>
    /// InitEvents runs on every call but returns at once after the first fill. Events without a
    /// handler are dropped.
    /// </summary>
    public void OnIncomingEvent ( Events eventID, EventData data )
    {
        InitEvents ();

        Action<EventData> action = null;

        if ( eventActions.TryGetValue ( eventID, out action ) == true )
        {
            action ( data );
        }
    }

    void InitEvents ()
    {
        if ( eventActions == null )
        {
            eventActions = new Dictionary<Events, Action<EventData>> ();
        }

        // A filled dictionary means the mapping is already built, so nothing is rebuilt.
        if ( eventActions.Count != 0 )
        {
            return;
        }

        for ( int i = 0; i < Helper.ToInt ( Events.kCount ); ++i )
        {
            if ( eventActions.ContainsKey ( Helper.ToEventID ( i ) ) == true )
            {
                continue;
            }

            switch ( ( Events ) i )
            {
                // Level select, unload, cancel, retry and reset all map to the Clear overload,
                // which wipes the per-level score state.
                case Events.kLevelSelect:
                    eventActions.Add ( Helper.ToEventID ( i ), Clear );
                    break;

                case Events.kLevelUnloaded:
                    eventActions.Add ( Helper.ToEventID ( i ), Clear );
                    break;

                case Events.kLevelStarted:
                    eventActions.Add ( Helper.ToEventID ( i ), OnLevelStart );
                    break;

                case Events.kGameWin:
                    eventActions.Add ( Helper.ToEventID ( i ), OnGameWin );
                    break;

                case Events.kGameLose:
                    eventActions.Add ( Helper.ToEventID ( i ), OnGameLose );
                    break;

                case Events.kGameOver:
                    eventActions.Add ( Helper.ToEventID ( i ), OnGameOver );
                    break;

                case Events.kGameCancel:
                    eventActions.Add ( Helper.ToEventID ( i ), Clear );
                    break;

                case Events.kGameRetry:
                    eventActions.Add ( Helper.ToEventID ( i ), Clear );
                    break;

                case Events.kGameReset:
                    eventActions.Add ( Helper.ToEventID ( i ), Clear );
                    break;

                case Events.kPowerUpApplied:
                    eventActions.Add ( Helper.ToEventID ( i ), ProgressUpdate );
                    break;

                case Events.kStarsRequest:
                    eventActions.Add ( Helper.ToEventID ( i ), OnStarsRequest );
                    break;
            };
        }
    }

    /// <summary>
    /// Pushes the restored best score, score and star progress to the UI. The score is shown
    /// directly, not queued.
    /// </summary>
    public void OriginatorUpdate ()
    {
        UpdateBestScoreText ( currentBestScore );
        UpdateScoreText ( currentScore );
        UpdateProgress ();
    }

    /// <summary>
    /// Snapshots the best score, score, best star count and combo chain.
    /// </summary>
    public MementoPattern.Memento RecordMemento ()
    {
        ScoreMemento memento = new ScoreMemento
        {
            currentBestScore = this.currentBestScore,
            currentScore = this.currentScore,
            currentBestStarCount = this.currentBestStarCount,
            comboChainCount = this.comboChainCount
        };

        return memento;
    }

    /// <summary>
    /// Mementos of any other type are ignored. The UI is not refreshed here; OriginatorUpdate does
    /// that.
    /// </summary>
    public void RevertToMemento ( MementoPattern.Memento restoreTo )
    {
        if ( restoreTo.MyType != Helper.ToInt ( Constants.MementoType.kScoreManager ) )
        {
            return;
        }

        ScoreMemento memento = ( ScoreMemento ) restoreTo;

        currentBestScore = memento.currentBestScore;
        currentScore = memento.currentScore;
        currentBestStarCount = memento.currentBestStarCount;
        comboChainCount = memento.comboChainCount;
    }

    /// <summary>
    /// The base constructor tags the memento with the kScoreManager type, which RevertToMemento
    /// checks before casting.
    /// </summary>
    public class ScoreMemento : MementoPattern.Memento
    {
        public int currentLevel = 0;
        public int currentBestScore = 0;
        public int currentScore = 0;
        public int currentBestStarCount = 0;
        public int comboChainCount = 0;

        public ScoreMemento () : base ( Helper.ToInt ( Constants.MementoType.kScoreManager ) )
        {

        }
    }
}
