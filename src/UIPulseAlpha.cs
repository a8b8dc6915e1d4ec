/*
 * Pulses an alpha value back and forth between minAlpha and maxAlpha, writing it to a CanvasGroup
 * or, failing that, to the Graphic's color. Each leg runs an eased TweenVar over pulseInterval
 * seconds, and the alpha is minAlpha + deltaAlpha * tween.value. When a leg ends, Update swaps
 * minAlpha and maxAlpha and calls Init, so deltaAlpha changes sign and the next leg runs the other
 * way. tweenIn tracks whether the two fields are in their configured order, and StopTween uses it
 * to put them back. An optional ButtonTweenScriptableObject can supply the settings.
 */
using HutongGames.PlayMaker;
using Holoville.HOTween;
using HutongGames.PlayMaker.Actions;
using UnityEngine;
using UnityEngine.UI;

public class UIPulseAlpha : MonoBehaviour {
    [SerializeField]
    private ButtonTweenScriptableObject optionalBehaviour;
    public EaseType easeType = EaseType.EaseInOutSine;
    public float minAlpha = 0.0f;
    public float maxAlpha = 1.0f;
    public float pulseInterval = 1.0f;

    [SerializeField]
    private bool beginOnEnable = true;

    [SerializeField]
    private bool useCanvasgroup = true;
    private CanvasGroup canvasGroup;
    private Graphic graphic;

    private float deltaAlpha = 1.0f;
    private float timeElapsed = 0.0f;

    private TweenVar tween;
    private bool tweenIn = true;
    /// <summary>
    /// Starts true so the first Init copies the optional behaviour; after that the settings are
    /// copied only when OptionalBehaviour is reassigned or a copy is forced.
    /// </summary>
    private bool newBehaviour = true;

    public ButtonTweenScriptableObject OptionalBehaviour {
        get {
            return optionalBehaviour;
        }
        set {
            optionalBehaviour = value;
            newBehaviour = true;
        }
    }

    public void ApplyOptionalBehaviour(bool force = false) {
        if (force || newBehaviour) {
            if (optionalBehaviour != null) {
                easeType = optionalBehaviour.easeType;
                minAlpha = optionalBehaviour.minAlpha;
                maxAlpha = optionalBehaviour.maxAlpha;
                pulseInterval = optionalBehaviour.pulseInterval;
                beginOnEnable = optionalBehaviour.beginOnEnable;
                useCanvasgroup = optionalBehaviour.useCanvasgroup;
            }
        }
        newBehaviour = false;
    }

    public float MaxAlpha {
        set {
            maxAlpha = value;
            // Keeps deltaAlpha in step; writing the public fields directly leaves it stale until
            // the next Init.
            deltaAlpha = maxAlpha - minAlpha;
        }

        get {
            return maxAlpha;
        }
    }

    public float MinAlpha {
        set {
            minAlpha = value;
            deltaAlpha = maxAlpha - minAlpha;
        }

        get {
            return minAlpha;
        }
    }

    void Awake() {
        Init();
    }

    void OnEnable() {
        if (beginOnEnable) {
            BeginTween();
        }
    }

    void OnDisable() {
        // Clearing the tween is what halts Update; OnEnable restarts it when beginOnEnable is set.
        tween = null;
    }

    private void Init() {
        if (canvasGroup == null) {
            canvasGroup = gameObject.GetComponent<CanvasGroup>();
        }

        if (graphic == null) {
            graphic = gameObject.GetComponent<Graphic>();
        }

        ApplyOptionalBehaviour();

        // With min 0.2 and max 1 this gives 0.8; after a leg's swap it becomes -0.8, so the same
        // tween values carry alpha the other way.
        deltaAlpha = maxAlpha - minAlpha;
        timeElapsed = 0.0f;
    }

    public bool IsTweening() {
        return tween != null;
    }

    public void BeginTween() {
        if (!tweenIn) {
            // A return leg left min and max swapped, so their configured order is restored first.
            float oldMin = minAlpha;
            minAlpha = maxAlpha;
            maxAlpha = oldMin;
        }
        Init();
        tween = new TweenVar(1.0f, 0.0f, pulseInterval, easeType);
        tweenIn = true;
    }

    public void StopTween() {
        // Both branches leave the configured maximum showing: on a return leg minAlpha holds it,
        // and the swap then restores the fields' order.
        if (tweenIn) {
            Alpha = maxAlpha;
        } else {
            Alpha = minAlpha;
            float oldMin = minAlpha;
            minAlpha = maxAlpha;
            maxAlpha = oldMin;
        }
        tween = null;
    }

    private float Alpha {
        set {
            if (useCanvasgroup && canvasGroup != null) {
                canvasGroup.alpha = value;
            } else if (graphic != null) {
                // Since Color is a struct, to set a modified version back we need to do this...
                Color imageColor = graphic.color;
                imageColor.a = value;
                graphic.color = imageColor;
            }
        }

        get {
            if (useCanvasgroup && canvasGroup != null) {
                return canvasGroup.alpha;
            } else if (graphic!= null) {
                return graphic.color.a;
            } else if (tween != null) {
                return minAlpha + deltaAlpha * tween.value;
            } else {
                return maxAlpha;
            }
        }
    }

    void Update() {
        if (tween != null) {
            // timeElapsed is the running total for the current leg and is passed as an absolute
            // time, not a step.
            tween.Update(timeElapsed += Time.deltaTime);
            float currentAlpha = minAlpha + deltaAlpha * tween.value;
            Alpha = currentAlpha;

            // Init resets timeElapsed to zero, so each new leg starts timing afresh.
            if (timeElapsed >= pulseInterval) {
                float oldMin = minAlpha;
                minAlpha = maxAlpha;
                maxAlpha = oldMin;
                Init();
                tween = new TweenVar(1.0f, 0.0f, pulseInterval, easeType);
                tweenIn = !tweenIn;
            }
        }
    }
}
