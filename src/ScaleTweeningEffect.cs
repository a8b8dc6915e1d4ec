using UnityEngine;
using Holoville.HOTween;

/// <summary>
/// The pop-in of a panel: Init shrinks the transform to fromScale, Do grows it from there to
/// toScale over duration, then runs AfterAction.
/// </summary>
public class ScaleTweeningEffect : MonoBehaviour
{
    [SerializeField]
    private Vector3 fromScale = Vector3.zero;

    [SerializeField]
    private Vector3 toScale = Vector3.one;

    [SerializeField]
    private float duration = 0.25f;

    [SerializeField]
    private EaseType easeType = EaseType.EaseOutBack;

    private TweenVar tween;
    private float currentTime;

    /// <summary>
    /// Read when the effect ends, so it may be set after Do.
    /// </summary>
    public System.Action AfterAction { get; set; }

    /// <summary>
    /// Stops the effect and leaves the transform at fromScale.
    /// </summary>
    public void Init()
    {
        tween = null;
        transform.localScale = fromScale;
    }

    /// <summary>
    /// Plays from fromScale; Update carries it on while the object is active.
    /// </summary>
    public void Do()
    {
        tween = new TweenVar(0, 1, duration, easeType);
        currentTime = 0f;
        transform.localScale = fromScale;
    }

    void Update()
    {
        if (tween == null)
        {
            return;
        }

        currentTime += Time.deltaTime;
        tween.Update(currentTime);
        transform.localScale = fromScale + ((toScale - fromScale) * tween.value);

        if (tween.elapsed >= tween.duration)
        {
            tween = null;

            if (AfterAction != null)
            {
                AfterAction();
            }
        }
    }
}
