using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// Turns the transform about z from StartRotation to RotationToTravel (degrees) over TimeToTarget,
/// then calls CallBackWhenFinished.
/// </summary>
public class RotateToPosition : Tweener
{
    [SerializeField]
    private EaseType easeType;

    [SerializeField]
    private float startRotation;

    [SerializeField]
    private float rotationToTravel;

    [SerializeField]
    private float timeToTarget = 1f;

    /// <summary>
    /// With either flag set, the transform turns back to StartRotation when the component is
    /// enabled or disabled; a turn in progress goes on.
    /// </summary>
    [SerializeField]
    private bool resetOnEnable;

    [SerializeField]
    private bool resetOnDisable;

    private TweenVar tween;
    private float currentTime;

    /// <summary>
    /// One slot: assigning replaces the earlier callback.
    /// </summary>
    public System.Action CallBackWhenFinished { get; set; }

    public EaseType EaseType { get { return easeType; } set { easeType = value; } }
    public float StartRotation { get { return startRotation; } set { startRotation = value; } }
    public float RotationToTravel { get { return rotationToTravel; } set { rotationToTravel = value; } }
    public float TimeToTarget { get { return timeToTarget; } set { timeToTarget = value; } }
    public bool ResetOnEnable { get { return resetOnEnable; } set { resetOnEnable = value; } }
    public bool ResetOnDisable { get { return resetOnDisable; } set { resetOnDisable = value; } }

    public bool IsSpinning { get { return tween != null; } }

    /// <summary>
    /// Only z counts. With applyNow the transform turns to it at once.
    /// </summary>
    public void SetStartRotation(Vector3 rotation, bool applyNow)
    {
        startRotation = rotation.z;

        if (applyNow)
        {
            ApplyStartRotation();
        }
    }

    /// <summary>
    /// True starts the turn from StartRotation; false stops it where it is.
    /// </summary>
    public void SetTween(bool setTo)
    {
        if (setTo)
        {
            tween = new TweenVar(startRotation, rotationToTravel, timeToTarget, easeType);
            currentTime = 0f;
            ApplyStartRotation();
        }
        else
        {
            tween = null;
        }
    }

    public void StartTween()
    {
        SetTween(true);
    }

    /// <summary>
    /// Stops the turn, puts the transform back at StartRotation and drops the callback.
    /// </summary>
    public override void Reset()
    {
        tween = null;
        CallBackWhenFinished = null;
        ApplyStartRotation();
    }

    private void ApplyStartRotation()
    {
        transform.localRotation = Quaternion.Euler(0f, 0f, startRotation);
    }

    void OnEnable()
    {
        if (resetOnEnable)
            ApplyStartRotation();
    }

    void OnDisable()
    {
        if (resetOnDisable)
            ApplyStartRotation();
    }

    void Update()
    {
        if (tween == null)
        {
            return;
        }

        currentTime += Time.deltaTime;
        tween.Update(currentTime);
        transform.localRotation = Quaternion.Euler(0f, 0f, tween.value);

        if (tween.elapsed >= tween.duration)
        {
            tween = null;

            if (CallBackWhenFinished != null)
            {
                CallBackWhenFinished();
            }
        }
    }
}
