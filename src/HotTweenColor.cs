using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Holoville.HOTween;

/// <summary>
/// Fades the colour of the Graphic on this object from OriginalColor to TargetColor over
/// TweenDuration, then runs the completion actions.
/// </summary>
public class HotTweenColor : Tweener
{
    [SerializeField]
    private float tweenDuration = 0.5f;

    [SerializeField]
    private EaseType easeType;

    [SerializeField]
    private Color originalColor = Color.white;

    [SerializeField]
    private Color targetColor = Color.white;

    private List<System.Action> completionActions = new List<System.Action>();

    private Graphic graphic;
    private TweenVar tween;
    private float currentTime;

    public EaseType EaseType { get { return easeType; } set { easeType = value; } }
    public Color OriginalColor { get { return originalColor; } set { originalColor = value; } }
    public Color TargetColor { get { return targetColor; } set { targetColor = value; } }
    public float TweenDuration { get { return tweenDuration; } set { tweenDuration = value; } }

    private Graphic Graphic
    {
        get
        {
            if (graphic == null)
            {
                graphic = GetComponent<Graphic>();
            }

            return graphic;
        }
    }

    /// <summary>
    /// Starts from OriginalColor at once; Update carries the fade on while the component is
    /// enabled and the object active.
    /// </summary>
    public void StartColorFade()
    {
        enabled = true;
        tween = new TweenVar(0, 1, tweenDuration, easeType);
        currentTime = 0f;
        Graphic.color = originalColor;
    }

    public void AddCompletionAction(System.Action action)
    {
        completionActions.Add(action);
    }

    public void ClearCompletionActions()
    {
        completionActions.Clear();
    }

    /// <summary>
    /// Stops the fade where it is and drops the completion actions.
    /// </summary>
    public override void Reset()
    {
        tween = null;
        completionActions.Clear();
    }

    void Update()
    {
        if (tween == null)
        {
            return;
        }

        currentTime += Time.deltaTime;
        tween.Update(currentTime);
        Graphic.color = originalColor + ((targetColor - originalColor) * tween.value);

        if (tween.elapsed >= tween.duration)
        {
            tween = null;
            Graphic.color = targetColor;

            for (int i = 0; i < completionActions.Count; i++)
            {
                if (completionActions[i] != null)
                    completionActions[i]();
            }
        }
    }
}
