/*
 * Plays a sprite burst that grows from scale 1 to 2.22 while fading from opaque to clear over 0.55
 * seconds, then hides its own GameObject. Activate enables the object, which starts the animation
 * through OnEnable, and plays the "JokerBall" clip if a player tagged "SFX Player" is found.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;

[RequireComponent (typeof(SpriteRenderer))]
public class BallGhost : MonoBehaviour 
{
	public Sprite ClockBallSprite;
	public Sprite JokerBallSprite;
	
	private static readonly float kTweenDuration = 0.55f;
	
	private SpriteRenderer _mySpriteRenderer;
	public SpriteRenderer MySpriteRenderer
	{
		get 
		{
			// Looked up on first use and cached; RequireComponent keeps a SpriteRenderer on this
			// object.
			if (_mySpriteRenderer == null)
			{
				_mySpriteRenderer = GetComponent<SpriteRenderer>();
			}
			return _mySpriteRenderer;
		}
	}

	AudioPlayer audioPlayer;	

	// Use this for initialization
	void Start () 
	{
	
	}

	void OnEnable()
	{
		// Runs on every enable, so activating again after Deactivate replays the burst from the
		// start.
		StartCoroutine("Animating");
	}

	public void Activate()
	{
		gameObject.SetActive(true);

		GameObject sfxPlayerObject = GameObject.FindGameObjectWithTag ("SFX Player");
		if (sfxPlayerObject != null) {
			audioPlayer = sfxPlayerObject.GetComponent<AudioPlayer> ();
		}

		if (audioPlayer != null) {
			audioPlayer.NextAvailableAudioController.Play (System.Array.Find (audioPlayer.Clips, elem => elem.name == "JokerBall"), 1.0f);
		}
	}

	public void Deactivate()
	{
		gameObject.SetActive(false);
	}

	IEnumerator Animating()
	{
		TweenVar tweenScale = new TweenVar(1.0f, 2.22f, kTweenDuration, EaseType.EaseOutSine);
		TweenVar tweenAlpha = new TweenVar(1.0f, 0.0f,  kTweenDuration, EaseType.Linear);
		float dt = 0.0f;
		
		transform.localScale = new Vector3(tweenScale.startVal, tweenScale.startVal, 1.0f);
		MySpriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, tweenAlpha.startVal);
		
		while(dt < kTweenDuration)
		{
			transform.localScale = new Vector3(tweenScale.value, tweenScale.value, 1.0f);
			MySpriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, tweenAlpha.value);
			
			yield return new WaitForEndOfFrame();
			// Time advances after the frame ends, so the first drawn frame shows the start values.
			dt += Time.deltaTime;
			tweenScale.Update(dt);
			tweenAlpha.Update(dt);
		}
		
		// The last update made inside the loop is never drawn, so the exact end values are set
		// here.
		transform.localScale = new Vector3(tweenScale.endVal, tweenScale.endVal, 1.0f);
		MySpriteRenderer.color = new Color(1.0f, 1.0f, 1.0f, tweenAlpha.endVal);

		Deactivate();
	}
}
