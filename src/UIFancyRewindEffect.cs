/*
 * Plays a rewind overlay. The panel fades in over 0.3 s, the icon blinks three times at 0.22 s on
 * and 0.22 s off (1.32 s), and the panel fades out over 0.3 s. The object then deactivates itself,
 * about 1.92 s after Activate.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using Holoville.HOTween;

public class UIFancyRewindEffect : MonoBehaviour 
{
    [Header("RewindEffectComponents")]
    public RewindEffectComponents RewindEffect;

	void Start() 
    {

	}

    public void Activate()
    {
        Color panelCol = RewindEffect.Panel.color;
        // The panel starts fully transparent so the fade-in begins from nothing.
        panelCol.a = 0;
        RewindEffect.Panel.color = panelCol;

        // The object is activated before StartCoroutine, since Unity cannot start a coroutine on
        // an inactive object.
        gameObject.SetActive( true );
        RewindEffect.RewindIcon.gameObject.SetActive( false );
        StartCoroutine( "RewindEffectAnim" );
    }

    IEnumerator RewindEffectAnim()
    {
        TweenVar tween = new TweenVar( 0.0f, 1.0f, 0.3f, EaseType.Linear );
        
        float dt = 0;

        {
            Color col = RewindEffect.Panel.color;
            col.a = tween.startVal;

            while( tween.elapsed < tween.duration )
            {
                col.a = tween.value;
                RewindEffect.Panel.color = col;
                yield return new WaitForEndOfFrame( );
                // dt totals the time since this fade began, and that total is passed to Update.
                dt += Time.deltaTime;
                tween.Update( dt );
            }
            // The loop exits before writing the final value, so full opacity is set explicitly.
            col.a = tween.endVal;
            RewindEffect.Panel.color = col;
        }

        int iter = 0;

        while( iter < 3 )
        {
            RewindEffect.RewindIcon.gameObject.SetActive( true );
            yield return new WaitForSeconds( 0.22f );
            RewindEffect.RewindIcon.gameObject.SetActive( false );
            yield return new WaitForSeconds( 0.22f );
            iter += 1;
        }

        RewindEffect.RewindIcon.gameObject.SetActive( false );

        TweenVar tween2 = new TweenVar( 1.0f, 0.0f, 0.3f, EaseType.Linear );
        dt = 0;

        {
            Color col = RewindEffect.Panel.color;
            col.a = tween2.startVal;

            while( tween2.elapsed < tween2.duration )
            {
                col.a = tween2.value;
                RewindEffect.Panel.color = col;
                yield return new WaitForEndOfFrame( );
                dt += Time.deltaTime;
                tween2.Update( dt );
            }

            col.a = tween2.endVal;
            RewindEffect.Panel.color = col;
        }

        // Deactivating hides the overlay and ends the effect until the next Activate.
        gameObject.SetActive( false );
    }

    [System.Serializable]
    public class RewindEffectComponents
    {
        public Image Panel;
        public Image RewindIcon;
    }
}
