/*
 * Fades the attached CanvasGroup's alpha linearly over EffectDuration seconds in a coroutine, then
 * runs an optional callback. FadeIn and FadeOut store the callback in a shared field and pass
 * start alpha, end alpha and duration packed into one Vector3. OnDisable stops the coroutines, so
 * a fade cut short by deactivation never runs its callback.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

[RequireComponent( typeof( CanvasGroup ) )]
public class UICanvasGroupFadeEffect : MonoBehaviour 
{
    public float EffectDuration = 0.12f;

    System.Action afterFadeAction = null;

    CanvasGroup _target;
    public CanvasGroup Target
    {
        get
        {
            if ( _target == null ) {
                _target = GetComponent<CanvasGroup>( );
            }

            return _target;
        }
    }

	void Start() 
    {

    }

    void OnDisable()
    {
        StopAllCoroutines();
    }

    public void FadeIn( System.Action afterFadeAction = null)
    {
        this.afterFadeAction = afterFadeAction;
        StartCoroutine("Fading", new Vector3(0, 1, EffectDuration));
    }

    public void FadeOut( System.Action afterFadeAction = null)
    {
        this.afterFadeAction = afterFadeAction;
        StartCoroutine("Fading", new Vector3(1, 0, EffectDuration));
    }

    public void FadeOutAndDisable()
    {
        // The callback deactivates this object once alpha reaches 0.
        FadeOut ( delegate(){ gameObject.SetActive( false ); } );
    }

    IEnumerator Fading(Vector3 value)
    {
        // x, y and z of the packed vector are the start alpha, end alpha and duration.
        TweenVar tween = new TweenVar(value.x, value.y, value.z, EaseType.Linear);
        float dt = 0;

        Target.alpha = tween.startVal;

        while (tween.elapsed < tween.duration)
        {
            Target.alpha = tween.value;
            yield return new WaitForEndOfFrame();
            // dt is the total time since the fade began, and that total is what is passed to
            // Update.
            dt += Time.deltaTime;
            tween.Update(dt);
        }

        // The loop exits before writing the final value, so the end alpha is set explicitly.
        Target.alpha = tween.endVal;

        if( afterFadeAction != null )
        {
            afterFadeAction( );
        }
    }
}
