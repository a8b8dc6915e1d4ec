/*
 * Wraps a single AudioSource on this GameObject to play named clips, keep a saved volume setting,
 * and fade volume or glide pitch over time. Init runs from Start or from FadeIn. It finds or adds
 * the AudioSource, builds a name-to-clip map from Clips, and applies the stored volume. Most
 * members use that source without a null check, so Init must have run first. Fades and pitch
 * glides are coroutines started by name, so StopFading can end them with StopAllCoroutines. Each
 * coroutine steps a linear TweenVar with the total frame time elapsed so far.
 */
using UnityEngine;
using Holoville.HOTween;
using System.Collections;
using System.Collections.Generic;

public class AudioController : MonoBehaviour 
{
	#region Public Readonly Instance Methods
	/// <summary>
	/// Returns the live dictionary rather than a copy, so entries a caller adds or removes change
	/// what Play(string) can find.
	/// </summary>
	public Dictionary<string, AudioClip> ClipDirectory
	{
		get { return clipDirectory; }
	}
	#endregion
	
	#region Public Properties
	/// <summary>
	/// Pitch of audio source (higher = faster pitch)
	/// </summary>
	public float Pitch
	{
		// Neither accessor checks for null, so reading or setting Pitch before Init throws.
		get { return audioSourceRef.pitch; }
		set { audioSourceRef.pitch = value; }	
	}
	
	/// <summary>
	/// Muted or not of audio source
	/// </summary>
	public bool Mute
	{
		get { return audioSourceRef.mute; }
		set
		{
			// Until Init creates the source, setting Mute is silently ignored.
			if (audioSourceRef != null)
				audioSourceRef.mute = value;
		}	
	}
	
	/// <summary>
	/// Current audio source volume
	/// </summary>
	public float Volumn
    {
        set
        {
            // The value is saved to PlayerPrefs under SettingKey before it is applied, so the
            // getter returns the saved setting. That can differ from the live source volume during
            // a fade or while dimmed. With no saved key, the getter returns DefaultVolume.
            PlayerPrefs.SetFloat(SettingKey, value);
            audioSourceRef.volume = value;
        }
        get { return PlayerPrefs.GetFloat(SettingKey, DefaultVolume); }
    }

    public bool IsOn
    {
        // IsOn is true only when the saved volume approximately equals DefaultVolume. With a
        // default of 1, a saved 0.5 reads as off. Setting true saves DefaultVolume and setting
        // false saves 0.
        get { return Mathf.Approximately(Volumn, DefaultVolume) ? true : false; }
        set
        {
            if (value == true)
                Volumn = DefaultVolume;
            else
                Volumn = 0f;
        }
    }

    public bool IsPlaying
    {
        get { return (audioSourceRef != null && audioSourceRef.isPlaying); }
    }

    public string CurrentClipName
    {
        get { return (audioSourceRef != null && audioSourceRef.clip != null) ? audioSourceRef.clip.name : null; }
    }
    #endregion

    #region Public Readonly Properties
    /// <summary>
    /// Set true after audioSource initializing,
    /// </summary>
    public bool IsInited { get; protected set;}

	#endregion
	
    #region Private Variables
    private bool _dimmed = false;

    //Cahing audio source reference
    private AudioSource audioSourceRef = null;
	
	/// <summary>
	/// Set while the matching coroutine runs and cleared when it finishes or when StopFading runs.
	/// </summary>
	private bool isFadingOut = false;
    private bool isFadingIn = false;

    //Audio Clip Map
    private Dictionary<string, AudioClip> clipDirectory = new Dictionary<string, AudioClip>();
    #endregion

    #region Private Variables - Inspector Interface
    //Array of audio clips that can play in this audiosource
    public AudioClip[] Clips;
    
    /// <summary>
    /// SettingKey is the PlayerPrefs key used by Volumn, and DefaultVolume is both the fallback
    /// volume and the level that IsOn treats as on.
    /// </summary>
    public string SettingKey;
    public float DefaultVolume;
    public bool AutoPlay = false;
    public bool Loop = false;
    public bool IsMulti = false;
    #endregion

    /// <summary>
    /// Set to low volume when dimmed.
    /// </summary>
    public bool Dim
    {
        get
        {
            return _dimmed;
        }
        set
        {
            // Dimming changes the live source volume only while IsOn holds: 0.01 when dimmed,
            // DefaultVolume when not. The saved setting is never touched, and the flag is recorded
            // either way.
            if (IsOn)
                audioSourceRef.volume = value ? 0.01f : DefaultVolume;
            _dimmed = value;
        }
    }
    

	void Start () 
	{
		Init ();
	}
	
	#region Pubclic Instance Methods
	/// <summary>
	/// Adds each clip under its name. For two clips with the same name, only the first is kept.
	/// Entries are never removed, so repeated calls only pick up new names.
	/// </summary>
	public void RefreshAudioClipEntries()
	{
		if (Clips == null)
			return;
		
		for (int i=0; i<Clips.Length; i++)
		{
			if (!clipDirectory.ContainsKey(Clips[i].name))
				clipDirectory.Add(Clips[i].name, Clips[i]);
		}	
	}
	
	/// <summary>
	/// Initialize the audio source, set defaul variables (prevent multiple calls)
	/// </summary>
	public void Init()
	{
		if (IsInited)
			return;

        // The flag is set before any other work, so a second call returns early even if this one
        // fails partway.
        IsInited = true;


		RefreshAudioClipEntries();
		
		// An existing AudioSource is reused, and one is added only when none is present.
		audioSourceRef = gameObject.GetComponent<AudioSource>();
		
		if (audioSourceRef == null)
		{
			audioSourceRef = gameObject.AddComponent<AudioSource>();
		}
		
		audioSourceRef.pitch = 1f;
		
		// Starts the source at the saved volume, or at DefaultVolume when nothing is saved.
		audioSourceRef.volume = Volumn;
		
		//If AutoPlay is enabled and there is an array of audio clips, pick the first one and load it
		if (AutoPlay && Clips != null && Clips.Length>0)
		{
			// AutoPlay always takes Clips[0] at normal pitch, using the Loop flag through
			// Play(AudioClip).
			Play (Clips[0], 1f);
		}
	}

    public void Play(string clipName, float pitch = 1f)
    {
        // Returns without playing on a null name, an empty map, an empty Clips array or a name not
        // in the map.
        if (clipName == null || clipDirectory == null || clipDirectory.Count == 0 || Clips == null || Clips.Length == 0)
            return;

        AudioClip clip = null;
        if (clipDirectory.TryGetValue(clipName, out clip))
        {
            Play(clip, pitch);
        }
    }
	
	public bool IsPlayingTrack(AudioClip clip)
	{
		if (clip == null)
			return false;
		// Matching is by clip name, so another clip with the same name that is playing also
		// counts.
		return CurrentClipName == clip.name && IsPlaying;
	}
	
	/// <summary>
	/// The args order (duration, afterAction, clip) must match the object array that FadeIn builds.
	/// </summary>
	IEnumerator FadingIn(object[] args)
    {
        float duration = (float)args[0];
        System.Action afterAction = (System.Action)args[1];
        AudioClip playClip = (AudioClip)args[2];

        isFadingIn = true;

        if (playClip == null)
            yield break;

		float dt = 0f;
		
		// Ramps from 0 up to the volume the source had at this moment. That target is captured
		// before the source is set to the start value. For example, 0.8 over 2 seconds gives 0.4
		// after about 1 second.
		TweenVar tween = new TweenVar(
			0f,
			audioSourceRef.volume,
			duration,
			EaseType.Linear
		);
		
        // The source starts at the tween's first value, 0, before Play, so the clip begins silent.
        audioSourceRef.volume = tween.value;

		Play(playClip);
		
		// Each frame applies the current value and then advances the tween by the accumulated
		// elapsed time. The loop ends once elapsed reaches duration.
		while (tween.elapsed < tween.duration)
        {
            yield return new WaitForEndOfFrame();
            audioSourceRef.volume = tween.value;
            dt += Time.deltaTime;
            tween.Update(dt);
        }

		// Ends on the saved Volumn, not the tween's end value; the two differ if the source was
		// dimmed when the fade began.
		audioSourceRef.volume = Volumn;
		
		if (afterAction != null)
			afterAction();

        isFadingIn = false;

        yield break;
    }
	
	/// <summary>
	///Plays the specified audio clip with by setting it to audio source
	/// </summary>
	/// <param name='target'>
	/// Audio clip
	/// </param>
	/// <param name='pitch'>
	/// Pitch.
	/// </param>
	public void Play(AudioClip target, float pitch = 1f)
	{
		// Sets pitch, clip and the Loop flag, then restarts playback from the start. Volume is
		// left unchanged.
		audioSourceRef.pitch = pitch;
		audioSourceRef.clip = target;
		audioSourceRef.loop = Loop;
		audioSourceRef.Play();
	}

    /// <summary>
    ///Plays the specified audio clip IMMEDIAELY
    /// </summary>
    /// <param name='target'>
    /// Audio clip
    /// </param>
    /// <param name='pitch'>
    /// Pitch.
    /// </param>
    public void PlayOnce(AudioClip target, float pitch = 1f)
    {
        // Does nothing if there is no clip or Init has not run. It resets the volume to the saved
        // setting and stops the current clip before switching. The loop setting stays as it was.
        if (target != null && audioSourceRef != null)
        {
            audioSourceRef.pitch = pitch;
            audioSourceRef.volume = Volumn;
            audioSourceRef.Stop();
            audioSourceRef.clip = target;
            audioSourceRef.Play();
        }
    }

    /// <summary>
    /// Only the path with no sourceRefToUse does anything. Unity cannot start a coroutine on an
    /// inactive object, hence the active checks.
    /// </summary>
    public void FadeIn(AudioClip clip, float duration = 5f, System.Action afterAction = null, AudioSource sourceRefToUse = null)
    {
        //Fading in is not allowed if turned off
        if (!IsOn)
            return;

        if (sourceRefToUse == null)
        {
            Init();
            if (audioSourceRef != null && clip != null && gameObject.activeSelf && gameObject.activeInHierarchy)
                StartCoroutine("FadingIn", new object[] { duration, afterAction, clip });
        }
    }
	
	public void FadeOut(float duration = 5f, System.Action afterAction = null)
    {
        //Fading out is not allowed if turned off
        if (!IsOn)
            return;

        // Fades whatever is currently playing. With FadeIn, the IsOn check means a volume other
        // than DefaultVolume blocks both fades.
        if (audioSourceRef != null && gameObject.activeSelf && gameObject.activeInHierarchy)
            StartCoroutine("FadingOut", new object[] {duration, afterAction});
	}

    /// <summary>
    /// Stops the playing if any.
    /// </summary>
	public void StopPlaying()
	{
		audioSourceRef.Stop();
	}

    public void StopFading()
    {
        // Also stops any Pitching glide, and leaves the volume wherever the fade had reached.
        StopAllCoroutines();
        this.isFadingIn = false;
        this.isFadingOut = false;
    }
	
	public void AdjustPitch(float duration, float begin, float end)
	{
		if (audioSourceRef != null && gameObject.activeSelf && gameObject.activeInHierarchy)
        {
            // The args order (duration, begin, end) must match Pitching's casts.
            StartCoroutine("Pitching", new object[] { duration, begin, end });
        }
	}

    public bool IsFadingOut
    {
        get { return isFadingOut; }
    }

    public bool IsFadingIn
    {
        get { return isFadingIn; }
    }
	
	#endregion

	
	#region Private Coroutine Methods
	/// <summary>
	/// Fading out the current volumn,
	/// </summary>
	IEnumerator FadingOut(object[] args)
	{
        float duration = (float)args[0];
        System.Action afterAction = (System.Action)args[1];

        float dt = 0f;
		
		// Ramps from the current live volume down to 0. A fade started partway through a fade-in
		// begins at that partial level.
		TweenVar tween = new TweenVar(
			audioSourceRef.volume, 
			0f, 
			duration,
			EaseType.Linear
		);

        isFadingOut = true;

		while (tween.elapsed < tween.duration)
        {
            yield return new WaitForEndOfFrame();
            audioSourceRef.volume = tween.value;
            dt += Time.deltaTime;
            tween.Update(dt);
        }

		// Playback is stopped and then the saved volume is restored, so the next Play is audible
		// without another fade.
		audioSourceRef.Stop();
		audioSourceRef.volume = Volumn;
		
		if (afterAction != null)
			afterAction();

        isFadingOut = false;

        yield break;
	}
	
	IEnumerator Pitching(object[] args)
	{
        float duration = (float)args[0];
        float begin = (float)args[1];
        float end = (float)args[2];

        float dt = 0f;
		
		TweenVar tween = new TweenVar(
			begin,
			end,
			duration,
			EaseType.Linear
		);

		while (tween.elapsed < tween.duration)
        {
            yield return new WaitForEndOfFrame();
            audioSourceRef.pitch = tween.value;
            dt += Time.deltaTime;
            tween.Update(dt);
        }

        // Snaps to the exact end pitch, because the last tween value read may stop short of it.
        audioSourceRef.pitch = end;

        yield break;
	}
	#endregion
}
