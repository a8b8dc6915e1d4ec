using UnityEngine;

/// <summary>
/// Base of the tween components that UITweenGraphic finds, adds and names by TweenName, so one
/// object can carry several of a kind (in, hold and out).
/// </summary>
public abstract class Tweener : MonoBehaviour
{
    [SerializeField]
    private string tweenName = string.Empty;

    public string TweenName
    {
        get { return tweenName; }
        set { tweenName = value; }
    }

    /// <summary>
    /// Stops the tween and drops whatever was chained to its end, so it can be set up again.
    /// </summary>
    public abstract void Reset();
}
