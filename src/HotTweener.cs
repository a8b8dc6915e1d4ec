using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Tweens the transform's local position and scale from original to target values over
/// TweenDuration. The twin of HotTweenerRigidBody2D for objects without a Rigidbody2D. Each
/// finished part runs its own completion actions, and the completion events go out for both.
/// </summary>
public class HotTweener : Tweener
{
    [SerializeField]
    private float tweenDuration = 0.5f;

    [SerializeField]
    private EaseType easeType;

    [SerializeField]
    private Vector3 originalPosition;

    [SerializeField]
    private Vector3 targetPosition;

    [SerializeField]
    private Vector3 originalScale = Vector3.one;

    [SerializeField]
    private Vector3 targetScale = Vector3.one;

    [SerializeField]
    private List<Events> completionEvents = new List<Events>();

    private List<System.Action> translateCompletionActions = new List<System.Action>();
    private List<System.Action> scaleCompletionActions = new List<System.Action>();

    private bool shouldMove;
    private bool shouldScale;
    private bool moving;
    private bool scaling;

    TweenVar scaleTween;
    TweenVar translateTween;

    /// <summary>
    /// -1 means tweenDuration is used. SetToReverseIfTweening sets a positive value for one run,
    /// and it is reset to -1 when that part ends.
    /// </summary>
    private float newTweenMoveDuration = -1f;
    private float newTweenScaleDuration = -1f;

    IEnumerator movCR;
    IEnumerator scaCR;

    public EaseType EaseType { get { return easeType; } set { easeType = value; } }
    public Vector3 TargetPosition { get { return targetPosition; } set { targetPosition = value; } }
    public Vector3 TargetScale { get { return targetScale; } set { targetScale = value; } }
    public Vector3 OriginalPosition { get { return originalPosition; } set { originalPosition = value; } }
    public Vector3 OriginalScale { get { return originalScale; } set { originalScale = value; } }
    public float TweenDuration { get { return tweenDuration; } set { tweenDuration = value; } }

    /// <summary>
    /// The world position that the local point pos will have once the transform stands at its
    /// target position and scale.
    /// </summary>
    public Vector3 GetGlobalTargetPosition(Vector3 pos)
    {
        Vector3 localPos = transform.localPosition;
        Vector3 localScale = transform.localScale;

        transform.localPosition = targetPosition;
        transform.localScale = targetScale;

        Vector3 retV = transform.TransformPoint(pos);

        transform.localPosition = localPos;
        transform.localScale = localScale;

        return retV;
    }

    public void StartMove()
    {
        // Only sets flags; Update starts the coroutine, which needs the component enabled and the
        // object active.
        enabled = true;
        shouldMove = true;
    }

    public void StartScale()
    {
        enabled = true;
        shouldScale = true;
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
    /// Stops both parts where they are, without snapping to the targets and without completions.
    /// </summary>
    public void StopTween()
    {
        shouldMove = moving = false;
        shouldScale = scaling = false;

        StopAllCoroutines();
        translateTween = null;
        scaleTween = null;
    }

    /// <summary>
    /// Stops the tween and clears its completion events and actions.
    /// </summary>
    public override void Reset()
    {
        StopTween();
        ClearCompletionEvents();
    }

    #region Coroutines
    private IEnumerator TweeningTranslate()
    {
        TweenVar tween = new TweenVar(0, 1, newTweenMoveDuration > 0 ? newTweenMoveDuration : tweenDuration, easeType);
        translateTween = tween;
        float currentTime = 0f;

        transform.localPosition = originalPosition;

        // Set before the first yield so Update does not start a second translate coroutine.
        moving = true;
        shouldMove = false;

        yield return new WaitForFixedUpdate();

        while (tween.elapsed < tween.duration)
        {
            yield return new WaitForEndOfFrame();

            currentTime += Time.deltaTime;
            tween.Update(currentTime);

            transform.localPosition = originalPosition + ((targetPosition - originalPosition) * tween.value);
        }

        SetToEndTranslate();
    }

    private IEnumerator TweeningScale()
    {
        TweenVar tween = new TweenVar(0, 1, newTweenScaleDuration > 0 ? newTweenScaleDuration : tweenDuration, easeType);
        scaleTween = tween;
        float currentTime = 0f;

        transform.localScale = originalScale;

        scaling = true;
        shouldScale = false;

        yield return new WaitForFixedUpdate();

        while (tween.elapsed < tween.duration)
        {
            yield return new WaitForEndOfFrame();

            currentTime += Time.deltaTime;
            tween.Update(currentTime);

            transform.localScale = originalScale + ((targetScale - originalScale) * tween.value);
        }

        SetToEndScale();
    }
    #endregion

    /// <summary>
    /// At most one coroutine of each kind runs at a time.
    /// </summary>
    void Update()
    {
        if (shouldMove && moving == false && gameObject.activeInHierarchy)
        {
            movCR = TweeningTranslate();
            StartCoroutine(movCR);
        }
        if (shouldScale && scaling == false && gameObject.activeInHierarchy)
        {
            scaCR = TweeningScale();
            StartCoroutine(scaCR);
        }
    }

    // COMPLETION STUFF//
    public void AddTranslateCompletionAction(System.Action action)
    {
        translateCompletionActions.Add(action);
    }

    public void AddScaleCompletionAction(System.Action action)
    {
        scaleCompletionActions.Add(action);
    }

    /// <summary>
    /// Clears the completion events and both parts' completion actions.
    /// </summary>
    public void ClearCompletionEvents()
    {
        completionEvents.Clear();
        translateCompletionActions.Clear();
        scaleCompletionActions.Clear();
    }

    /// <summary>
    /// Snaps both parts to their targets and runs both parts' completions, even for a part that
    /// was not running.
    /// </summary>
    public void SetToEnd()
    {
        SetToEndTranslate();
        SetToEndScale();
        this.enabled = false;
    }

    public void SetToEndTranslate()
    {
        newTweenMoveDuration = -1f;
        translateTween = null;
        transform.localPosition = targetPosition;

        shouldMove = moving = false;

        Complete(translateCompletionActions);
    }

    public void SetToEndScale()
    {
        newTweenScaleDuration = -1f;
        scaleTween = null;
        transform.localScale = targetScale;

        shouldScale = scaling = false;

        Complete(scaleCompletionActions);
    }

    private void Complete(List<System.Action> actions)
    {
        for (int i = 0; i < actions.Count; i++)
        {
            if (actions[i] != null)
                actions[i]();
        }

        for (int i = 0; i < completionEvents.Count; i++)
        {
            Messenger.SendEvent(completionEvents[i]);
        }
    }

    // INTERRUPT CURRENT TWEEN - REVERSE THE CURRENT TWEENING TASK
    /// <summary>
    /// The current spot becomes the new start and the old start the target. The way back takes as
    /// long as the way out had run.
    /// </summary>
    public void SetToReverseIfTweening()
    {
        bool reverseMove = false;
        bool reverseScale = false;

        if (moving)
        {
            StopCoroutine(movCR);
            Vector3 pos = OriginalPosition;
            OriginalPosition = transform.localPosition;
            TargetPosition = pos;

            if (translateTween != null)
            {
                newTweenMoveDuration = translateTween.elapsed;
                shouldMove = moving = false;
                translateTween = null;

                reverseMove = true;
            }
        }
        if (scaling)
        {
            StopCoroutine(scaCR);
            Vector3 scale = OriginalScale;
            OriginalScale = transform.localScale;
            TargetScale = scale;

            if (scaleTween != null)
            {
                newTweenScaleDuration = scaleTween.elapsed;
                shouldScale = scaling = false;
                scaleTween = null;

                reverseScale = true;
            }
        }

        StartTween(reverseMove, reverseScale);
    }

    /// <summary>
    /// True from StartTween until both parts have ended, including the wait for Update to start
    /// them.
    /// </summary>
    public bool IsTweening { get { return shouldMove || shouldScale || moving || scaling; } }

    /// <summary>
    /// With no tween in progress this counts as elapsed.
    /// </summary>
    private bool IsTimeMoveElapsed { get { return translateTween != null ? translateTween.duration <= translateTween.elapsed : true; } }
    private bool IsTimeScaleElapsed { get { return scaleTween != null ? scaleTween.duration <= scaleTween.elapsed : true; } }
    public bool IsTimeElapsed { get { return IsTimeMoveElapsed && IsTimeScaleElapsed; } }
}
