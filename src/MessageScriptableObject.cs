/*
 * Editable data asset describing how a message label is animated. Four channels (scale, move,
 * colour fade and rotation) each have an enable flag and named in, hold and out tweens. Each tween
 * has its own ease type and duration, and each channel also has three key values and a loop flag.
 * MessageManager loads one asset per behaviour type from a resource path, and MessageQueue passes
 * it to each label's ApplyBehaviour.
 */
using UnityEngine;


public class MessageScriptableObject : ScriptableObject
{
    public float timePassedUntilFadeOut;

    /// <summary>
    /// Defaults to 40 unless the asset overrides it.
    /// </summary>
    public int fontSize = 40;

    [Header("\r\r\r\r\rScale Tween Tween\r\r\r\"")]

    [Header(" ")]

    public bool scale;
    public string tweenNameScaleIn = "Scale IN";
    public string tweenNameScaleHold = "Scale HOLD";
    public string tweenNameScaleOut = "Scale OUT";

    /// <summary>
    /// An EaseType field left unset holds the enum's first member.
    /// </summary>
    public Holoville.HOTween.EaseType easeTypeScaleIn;
    public Holoville.HOTween.EaseType easeTypeScaleHold;
    public Holoville.HOTween.EaseType easeTypeScaleOut;

    public float scaleInDuration;
    public float scaleHoldDuration;
    public float scaleOutDuration;

    /// <summary>
    /// Vector3 fields left unset in an asset are (0, 0, 0).
    /// </summary>
    public Vector3 startScale;
    public Vector3 mainScale;
    public Vector3 endScale;

    public bool loopScale;

    [Header("\r\r\r\r\rMove Tween\r\r\r")]

    public bool move;
    public string tweenNameMoveIn = "Move IN";
    public string tweenNameMoveHold = "Move HOLD";
    public string tweenNameMoveOut = "Move OUT";

    public Holoville.HOTween.EaseType easeTypeMoveIn;
    public Holoville.HOTween.EaseType easeTypeMoveHold;
    public Holoville.HOTween.EaseType easeTypeMoveOut;

    public float moveInDuration;
    public float moveHoldDuration;
    public float moveOutDuration;

    public Vector3 startPosition;
    public Vector3 mainPosition;
    public Vector3 endPosition;

    public bool loopMove;

    public bool varyXPosition = true;
    public float xPosMarginFractionOfScreen = 0.3f;

    [Header("\r\r\r\r\rColor Fade Tween\r\r\r")]

    [Header(" ")]

    public bool colorFade;
    public string tweenNameColorIn = "Color IN";
    public string tweenNameColorHold = "Color HOLD";
    public string tweenNameColorOut = "Color OUT";

    public Holoville.HOTween.EaseType easeTypeColorIn;
    public Holoville.HOTween.EaseType easeTypeColorHold;
    public Holoville.HOTween.EaseType easeTypeColorOut;

    public float fadeInDuration;
    public float fadeHoldDuration;
    public float fadeOutDuration;

    /// <summary>
    /// Colour fields left unset are (0, 0, 0, 0), fully transparent black.
    /// </summary>
    public Color startColour;
    public Color mainColour;
    public Color endColour;

    public bool loopColour;

    [Header("\r\r\r\r\rRotate Tween\r\r\r")]

    public bool rotate;
    public string tweenNameRotateIn = "Rotate IN";
    public string tweenNameRotateHold = "Rotate HOLD";
    public string tweenNameRotateOut = "Rotate OUT";

    public Holoville.HOTween.EaseType easeTypeRotateIn;
    public Holoville.HOTween.EaseType easeTypeRotateHold;
    public Holoville.HOTween.EaseType easeTypeRotateOut;

    public float rotateInDuration;
    public float rotateHoldDuration;
    public float rotateOutDuration;

    /// <summary>
    /// Rotation keys are single floats, not Vector3 values like the scale and position keys.
    /// </summary>
    public float startRotation;
    public float mainRotation;
    public float endRotation;

    public bool loopRotation;

}
