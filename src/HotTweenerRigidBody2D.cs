/*
 * Animates a 2D body's position and the transform's scale from an original value to a target value
 * over a duration with an ease, using one coroutine per part. Start calls and listened start
 * events only set flags and enable the component. Update then launches a coroutine for each
 * flagged part that is not already running, and each coroutine clears its flag and marks itself
 * running so it launches only once. When a coroutine's time runs out, its SetToEnd method snaps
 * that part to the target and runs the completion actions and events. StopTween halts without
 * completions, and SetToReverseIfTweening swaps the endpoints of running parts and restarts them.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

[RequireComponent(typeof(Rigidbody2D))]
public class HotTweenerRigidBody2D : MonoBehaviour, IEventListener
{
    //-------------
    // OLD
    //-------------

    [SerializeField]
    private string tweenName = string.Empty;

    /// <summary>
    /// Default length in seconds of each tween, used whenever no duration override is pending.
    /// </summary>
    [SerializeField]
    private float tweenDuration = 0.5f;

    [SerializeField]
    private EaseType easeType;

    [SerializeField]
    private bool shouldMove;

    [SerializeField]
    private bool shouldScale;

    [SerializeField]
    private Vector3 originalPosition;

    [SerializeField]
    private Vector3 targetPosition;

    [SerializeField]
    private Vector3 originalScale;

    [SerializeField]
    private Vector3 targetScale;

    /// <summary>
    /// Filled on first read of the Rigidbody2D property and reused after that.
    /// </summary>
    private Rigidbody2D rigidBody2D;
    /// <summary>
    /// True from a coroutine's first step until it ends or is stopped; while set, Update will not
    /// launch a second coroutine for that part.
    /// </summary>
    private bool moving;
    private bool scaling;

    [SerializeField]
    private List<Events> startTweenEvents;

    [SerializeField]
    private List<Events> completionEvents = new List<Events>();

    [SerializeField]
    private List<Events> stopTweenEvents;

    [SerializeField]
    // Actions
    private List<System.Action> completionActions = new List<System.Action>();

    /// <summary>
    /// The running tweens, kept so the elapsed and remaining-time properties and a reversal can
    /// read them; null when that part is idle, stopped or finished.
    /// </summary>
    TweenVar scaleTween;
    TweenVar translateTween;

    /// <summary>
    /// Duration override for the next move or scale tween, set on reversal to the time already
    /// spent. Any value not above zero, such as -1, means tweenDuration is used, and each part's
    /// end resets it to -1.
    /// </summary>
    private float newTweenMoveDuration = -1f;
    private float newTweenScaleDuration = -1f;

    /// <summary>
    /// Kept so SetToReverseIfTweening can stop one part's coroutine without stopping the other.
    /// </summary>
    IEnumerator movCR;
    IEnumerator scaCR;

    /// <summary>
    /// These expose the Vector3 fields as Vector2: reading drops z, and setting stores z as 0.
    /// </summary>
    public EaseType EaseType { get { return easeType; } set { easeType = value; } }
    public Vector2 TargetPosition { get { return targetPosition; } set { targetPosition = value; } }
    public Vector2 TargetScale { get { return targetScale; } set { targetScale = value; } }
    public Vector2 OriginalPosition { get { return originalPosition; } set { originalPosition = value; } }
    public Vector2 OriginalScale { get { return originalScale; } set { originalScale = value; } }

    private Rigidbody2D Rigidbody2D
    {
        get
        {
            if (rigidBody2D == null)
            {
                rigidBody2D = GetComponent<Rigidbody2D>();
            }

            return rigidBody2D;
        }
    }
    // Use this for initialization
    void Start()
    {
        Init(); 
    }

    public string TweenName
    {
        get { return tweenName; }
        set { tweenName = value; }
    }

    // Uhm we will figure this out when we figure the other stuff out
    public Vector3 GetGlobalTargetPosition(Vector2 pos)
    {
        // Treats pos as a local point of this object placed at the target position and returns it
        // in world space; the position is put back afterwards.
        Vector3 tfmScaling = transform.localScale;
        transform.localScale = Vector3.one;

        // The transform itself is moved, since a body's MovePosition waits for the next physics
        // step; the target is a world position, as the tweens give it to MovePosition.
        Vector3 worldPos = transform.position;
        transform.position = new Vector3(targetPosition.x, targetPosition.y, worldPos.z);

        // Scale is restored before the point is transformed, so the result still includes the
        // current local scale: with no parent or rotation, target (3, 2), scale (2, 2) and pos (1,
        // 0) give (5, 2, z).
        transform.localScale = tfmScaling;

        Vector3 retV = transform.TransformPoint(pos);

        transform.position = worldPos;

        return retV;
    }


    /// <summary>
    /// Only flags the move and enables the component so Update runs; the body is placed at the
    /// original position once the coroutine starts.
    /// </summary>
    public void StartMove()
    {
        enabled = true;
        shouldMove = true;
    }

    public void StartScale()
    {
        enabled = true;
        shouldScale = true;
        // Unlike a move, scale snaps to the original at once, before the coroutine starts.
        transform.localScale = OriginalScale;
    }

    public void StartTween(bool move = false, bool scale = false)
    {
        if (move)
            StartMove();

        if (scale)
            StartScale();
    }

    /// <summary>
    /// Leaves the body and scale wherever they were, fires no completions, and keeps any pending
    /// duration override for the next tween.
    /// </summary>
    public void StopTween()
    {
        shouldMove = moving = false;
        shouldScale = scaling = false;

        StopAllCoroutines();
        translateTween = null;
        scaleTween = null;
    }
    // move and scale
    #region Coroutines
    
    public IEnumerator TweeningTranslate()
    {
        // Begin animating...
        // Evaluate variables
        TweenVar tween = new TweenVar(0, 1, newTweenMoveDuration > 0 ? newTweenMoveDuration : tweenDuration, easeType);
        translateTween = tween;
        float currentTime = 0f;

        // Initialize position
        Rigidbody2D.MovePosition(originalPosition);

        // Set before the first yield; StartCoroutine runs this far at once, so the same Update
        // cannot launch a second copy.
        moving = true;
        shouldMove = false;

        // Wait for other stuff to set it
        yield return new WaitForFixedUpdate();
      
        // Each pass waits for the end of the frame, places the body by the tween's current value,
        // then advances the tween with the running total of frame time. The pass that crosses the
        // duration does not place the body; SetToEndTranslate then puts it exactly on the target.
        while (tween.elapsed < tween.duration)
        {
            yield return new WaitForEndOfFrame();
            Rigidbody2D.MovePosition(originalPosition + ((targetPosition - originalPosition) * tween.value));

            currentTime += Time.deltaTime;
            tween.Update(currentTime);
        }

        // Reached only when time runs out; StopTween and a reversal stop the coroutine earlier, so
        // no completions fire for them.
        SetToEndTranslate();
    }

    // ANIMATE SCALE!
    public IEnumerator TweeningScale()
    {
        TweenVar tween = new TweenVar(0, 1, newTweenScaleDuration > 0 ? newTweenScaleDuration : tweenDuration, easeType);
        scaleTween = tween;

        float currentTime = 0f;
        transform.localScale = originalScale;

        scaling = true;
        shouldScale = false;

        yield return new WaitForFixedUpdate();

        // Same frame loop as the translate, but writing localScale directly rather than going
        // through the body.
        while (tween.elapsed < tween.duration)
        {
            yield return new WaitForEndOfFrame();
            transform.localScale = originalScale + ((targetScale - originalScale) * tween.value);

            currentTime += Time.deltaTime;
            tween.Update(currentTime);
        }

        SetToEndScale();
    }
    #endregion

    void Update()
    {
        // Do not execute a new coroutine while an old one is still running

        // Tweening
        if (shouldMove && moving == false && gameObject.activeInHierarchy)
        {
            // A flagged part starts here at most once while its running flag stays set.
            movCR = TweeningTranslate();
            StartCoroutine(movCR);
        }
        if (shouldScale && scaling == false && gameObject.activeInHierarchy)
        {
            scaCR = TweeningScale();
            StartCoroutine(scaCR);
        }
            
    }

    protected void Init()
    {
        // Null lists become empty ones (a capacity of -1 picks the default constructor), so the
        // loops below and in OnDestroy can iterate.
        startTweenEvents = HelperMethods.InstantiateListIfNeeded(startTweenEvents, -1);
        stopTweenEvents = HelperMethods.InstantiateListIfNeeded(stopTweenEvents, -1);

        if (startTweenEvents != null)
        {
            for (int i = 0; i < startTweenEvents.Count; i++)
            {
                // Every start and stop event is registered here; OnDestroy removes the same
                // entries.
                Messenger.AddListener(this, startTweenEvents[i]);

            }
        }
        if (stopTweenEvents != null)
        {
            for (int i = 0; i < stopTweenEvents.Count; i++)
            {
                Messenger.AddListener(this, stopTweenEvents[i]);

            }
        }

    }

    void OnDestroy()
    {
        if (startTweenEvents != null)
        {
            for (int i = 0; i < startTweenEvents.Count; i++)
            {
                Messenger.RemoveListener(this, startTweenEvents[i]);
            }
        }
        if (stopTweenEvents != null)
        {
            for (int i = 0; i < stopTweenEvents.Count; i++)
            {
                Messenger.RemoveListener(this, stopTweenEvents[i]);
            }
        }
    }

    /// <summary>
    /// A start event begins both move and scale. If an ID is in both lists, the stop check runs
    /// afterwards and clears the flags, so the tween stays stopped.
    /// </summary>
    public void OnIncomingEvent(Events eventID, EventData data)
    {
        if (startTweenEvents != null)
        {
            for (int i = 0; i < startTweenEvents.Count; i++)
            {
                if (eventID == startTweenEvents[i])
                {
                    StartTween(true, true);
                   
                }
            }
        }

        if (stopTweenEvents != null)
        {
            for (int i = 0; i < stopTweenEvents.Count; i++)
            {
                if (eventID == stopTweenEvents[i])
                {
                    StopTween();
                }
            }
        }
    }

    // COMPLETION STUFF//
    public void AddCompletionEvent(Events eventID)
    {
        completionEvents.Add(eventID);
    }

    public void RemoveCompletionEvent(Events eventID)
    {
        // Removes only the first matching entry.
        completionEvents.Remove(eventID);
    }

    public void AddCompletionAction(System.Action action)
    {
        completionActions.Add(action);
    }

    public void RemoveCompletionAction(System.Action action)
    {
        completionActions.Remove(action);
    }

    public void ClearCompletionEvents()
    {
        if (completionEvents != null)
            completionEvents.Clear();
    }

    public void ClearCompletionActions()
    {
        if (completionActions != null)
            completionActions.Clear();
    }

    /// <summary>
    /// Stops the running parts, then fires completions twice, once from each part, even if only
    /// one part was running.
    /// </summary>
    public void SetToEnd()
    {
        // Coroutines stop first so that neither can finish later and fire completions again.
        StopAllCoroutines();
        SetToEndTranslate();
        SetToEndScale();
        this.enabled = false;
    }

    public void SetToEndTranslate()
    {
        // Resetting the override makes the next move use tweenDuration again.
        newTweenMoveDuration = -1f;
        translateTween = null;

        Rigidbody2D.MovePosition(targetPosition);

        // Flags clear before the callbacks run, so an action may start a new move, which the next
        // Update launches.
        shouldMove = moving = false;

        // Do happy stuff
        for (int i = 0; i < completionActions.Count; i++)
        {
            // Null actions are skipped, and all actions run before any completion event is sent.
            if (completionActions[i] != null)
                completionActions[i]();
        }

        for (int i = 0; i < completionEvents.Count; i++)
        {
            Messenger.SendEvent(completionEvents[i]);
        }
    }

    public void SetToEndScale()
    {
        newTweenScaleDuration = -1f;
        scaleTween = null;
        // Scale is written straight to the transform; only position goes through the body.
        transform.localScale = targetScale;

        shouldScale = scaling = false;

        // Do happy stuff
        for (int i = 0; i < completionActions.Count; i++)
        {
            if (completionActions[i] != null)
                completionActions[i]();
        }

        for (int i = 0; i < completionEvents.Count; i++)
        {
            Messenger.SendEvent(completionEvents[i]);
        }
    }

    // INTERRUPT CURRENT TWEEN - REVERSE THE CURRENT TWEENING TASK
    public void SetToReverseIfTweening()
    {
        bool reverseMove = false;
        bool reverseScale = false;

        // Tweening
        if (moving)
        {
            // Endpoints swap so the new tween runs from where the body is now back to the old
            // origin. For example, a 0.5 s move from (0, 0) to (4, 0) reversed after 0.2 s at,
            // say, (1.6, 0) restarts from (1.6, 0) towards (0, 0).
            StopCoroutine(movCR);
            // Swap positions
            Vector3 pos = OriginalPosition;
            OriginalPosition = Rigidbody2D.position;
            TargetPosition = pos;

            // New tween for translate is not null (is translating)
            if (translateTween != null)
            {
                // The return takes as long as the part has already run, 0.2 s in that example; an
                // elapsed time of 0 is not above zero, so tweenDuration is used instead.
                newTweenMoveDuration = TimeMoveElapsed;
                shouldMove = moving = false;
                translateTween = null;

                reverseMove = true;
            }
        }
        // Scaling
        if (scaling)
        {
            StopCoroutine(scaCR);
            // Swap positions
            Vector3 scale = OriginalScale;
            OriginalScale = transform.localScale;
            TargetScale = scale;

            // New tween for translate is not null (is translating)
            if (scaleTween != null)
            {
                newTweenScaleDuration = TimeScaleElapsed;
                shouldScale = scaling = false;
                scaleTween = null;

                reverseScale = true;
            }
        }

        // Only parts that were running restart; an idle part is left alone, and a call made with
        // nothing running does nothing.
        StartTween(reverseMove, reverseScale);
    }

    /// <summary>
    /// Elapsed and remaining time read 0 when that part has no tween, and the elapsed checks read
    /// true then, so IsTimeElapsed is true while idle.
    /// </summary>
    public float TimeMoveElapsed { get { return translateTween != null ? translateTween.elapsed : 0f; } }
    public float TimeScaleElapsed { get { return scaleTween != null ? scaleTween.elapsed : 0f; } }

    public float TimeMoveLeft { get { return translateTween != null ? translateTween.duration - translateTween.elapsed : 0f; } }
    public float TimeScaleLeft { get { return scaleTween != null ? scaleTween.duration - scaleTween.elapsed : 0f; } }
    public float TweenDuration { get { return tweenDuration; } set { tweenDuration = value; } }
    public bool IsTimeMoveElapsed { get { return translateTween != null ? translateTween.duration <= translateTween.elapsed : true; } }
    public bool IsTimeScalelapsed { get { return scaleTween != null ? scaleTween.duration <= scaleTween.elapsed : true; } }
    public bool IsTimeElapsed { get { return IsTimeMoveElapsed && IsTimeScalelapsed; } }
}
