/*
 * Produces a per-frame delta vector for a subclass to apply: each selected axis combines a
 * constant per-second rate with an extra rate scaled by a tween value. A coroutine plays one
 * half-cycle of a TweenVar, rising 0 to 1 or falling 1 to 0, then RestartTransformCoroutine flips
 * direction and starts the next, so the value ping-pongs. Update feeds the current tween value to
 * UpdateTransform only while a half is running, and ApplyTransform records the delta before
 * subclasses act on it. SetTween starts the cycle, or stops every coroutine and resets the shared
 * state; enable and disable call it.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using Holoville.HOTween;

public abstract class TransformOverTime : MonoBehaviour, ITransformOverTime
{
	[HeaderAttribute("Constant Rotation in Degrees")]
	[RangeAttribute(-360f,360f)]
	[SerializeField]
	protected float xConstDeltaPerSec;
	[SerializeField]
	[RangeAttribute(-360f,360f)]
	protected float yConstDeltaPerSec;
	[SerializeField]
	[RangeAttribute(-360f,360f)]
	protected float zConstDeltaPerSec;
	[SerializeField]
	[HideInInspector]
	protected bool constantMove = true;
	[SerializeField]
	[HideInInspector]
	protected bool variableMove = true;

	/// <summary>
	/// At tween value v the axis gets the constant rate plus v times twice this; for example
	/// constant 10, addition 5 and v 0.5 give 10 + 5 = 15 per second.
	/// </summary>
	[HeaderAttribute("Tweened Rotation in Degrees (Added)")]
	[RangeAttribute(-360f,360f)]
	[SerializeField]
	protected float xTweenMaxDeltaAddition;
	[SerializeField]
	[RangeAttribute(-360f,360f)]
	protected float yTweenMaxDeltaAddition;
	[RangeAttribute(-360f,360f)]
	[SerializeField]
	protected float zTweenMaxDeltaAddition;
	/// <summary>
	/// An axis whose flag is false stays zero in every delta and is skipped by FlipDirection.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	protected bool xValue;
	[SerializeField]
	[HideInInspector]
	protected bool yValue;
	[HideInInspector]
	[SerializeField]
	protected bool zValue;
	[SerializeField]
	[HeaderAttribute("Tween Options")]
	protected EaseType tweenAdditionEaseType;
	/// <summary>
	/// Full cycle length; each rising or falling half lasts half of it.
	/// </summary>
	[SerializeField]
	protected float tweenInterval = 1f;
	[SerializeField]
	protected bool isTweening;
	[SerializeField]
	protected bool resetOnEnable;
	[SerializeField]
	protected bool resetOnDisable;
	protected bool tweenIn = true;
	[SerializeField]
	private float waitAfterRepeat = 2f;
	/// <summary>
	/// When set, all selected rates are negated before each rising half, so motion reverses every
	/// full cycle.
	/// </summary>
	[SerializeField]
	private bool repeatedReverse;
	protected bool isCoroutineRunning = false;
	protected TweenVar tween = null;
	protected Vector3 lastTransformApplied = Vector3.zero;

	protected virtual void OnEnable()
	{
		if (resetOnEnable)
			lastTransformApplied = Vector3.zero;
		SetTween(true);
	}

	protected virtual void OnDisable()
	{
		if (resetOnDisable)
			lastTransformApplied = Vector3.zero;
		SetTween(false);
	}

	public void FlipDirection()
	{
		if (xValue)
		{
			xConstDeltaPerSec *= -1f;
			xTweenMaxDeltaAddition *= -1f;
		}
		if (yValue)
		{
			yConstDeltaPerSec *= -1f;
			yTweenMaxDeltaAddition *= -1f;
		}
		if (zValue)
		{
			zConstDeltaPerSec *= -1f;
			zTweenMaxDeltaAddition *= -1f;
		}
	}

	public void ToggleConstantMove()
	{
		constantMove = !constantMove;
	}

	public void ToggleVariableMove()
	{
		variableMove = !variableMove;
	}

	//Use this for initialization 
	void Start()
	{
		// OnEnable runs before Start and has already started a half, so with isTweening false this
		// stops it; with true the running guard skips a duplicate.
		SetTween(isTweening);
	}	
	
	// Update is called once per frame
	void Update()
	{
		// Nothing moves between halves, not even the constant part.
		if (tween != null && isCoroutineRunning)
		{
			UpdateTransform(tween.value);
		}
	}

	public IEnumerator TweeningTransform()
	{
		isCoroutineRunning = true;
		// With tweenInterval 1, each half lasts 0.5 seconds.
		tween = new TweenVar(tweenIn ? 0f : 1f, tweenIn ? 1f : 0f, tweenInterval * 0.5f, tweenAdditionEaseType);

		float dt = 0f;
		
		yield return new WaitForSeconds(0f);

		while (tween.elapsed < tween.duration)
		{
			yield return new WaitForEndOfFrame();
			// The accumulated time since the half began, not the frame delta, is passed to the
			// tween.
			dt += Time.deltaTime; 
			tween.Update(dt);
		}

		if (tween.elapsed >= tween.duration)
		{
			tween.Update(1);
		}

		// Cleared first so the restart condition sees this half as finished.
		isCoroutineRunning = false;

		RestartTransformCoroutine();
	}

	protected void RestartTransformCoroutine()
	{
		// With isTweening false, a finished rising half still starts the falling half, and the
		// cycle stops once that one ends.
		tweenIn = !tweenIn;

		if (tweenIn && repeatedReverse)
		{
			FlipDirection();
		}

		if (isTweening || (!tweenIn && !isCoroutineRunning))
		{
			StartCoroutine(TweeningTransform());
		}
	}

	protected void UpdateTransform(float tweenValue = 0f)
	{
		Vector3 ret = Vector3.zero;
		if (xValue)
		{
			float constChange = 0f;
			if (constantMove) constChange = xConstDeltaPerSec;
			float tweenChange = 0f;
			if (variableMove) tweenChange = xTweenMaxDeltaAddition;
			ret.x = Time.deltaTime * (constChange + (tweenValue * tweenChange * 2));
		}
		if (yValue)
		{
			float constChange = 0f;
			if (constantMove) constChange = yConstDeltaPerSec;
			float tweenChange = 0f;
			if (variableMove) tweenChange = yTweenMaxDeltaAddition;
			ret.y = Time.deltaTime * (constChange + (tweenValue * tweenChange * 2));
		}
		if (zValue)
		{
			float constChange = 0f;
			if (constantMove) constChange = zConstDeltaPerSec;
			float tweenChange = 0f;
			if (variableMove) tweenChange = zTweenMaxDeltaAddition;
			ret.z = Time.deltaTime * (constChange + (tweenValue * tweenChange * 2));
		}

		// With no axis selected, ApplyTransform is not called and LastTransformApplied keeps its
		// old value.
		if (xValue || yValue || zValue)
		{
			ApplyTransform(ret);
		}
	}

	public Vector3 LastTransformApplied
	{
		get { return lastTransformApplied; }
	}

	protected virtual void ApplyTransform(Vector3 transf)
	{
		lastTransformApplied = transf;
	}

	public void SetTween(bool setTo)
	{
		// Inactive objects cannot run coroutines, so nothing starts there, yet isTweening is still
		// stored below.
		if (setTo && !isCoroutineRunning && gameObject.activeInHierarchy)
		{
			StartCoroutine(TweeningTransform());
		}
		if (!setTo)
		{
			// Stops every coroutine on this component, not only the tween half.
			StopAllCoroutines();
			isCoroutineRunning = false;
			lastTransformApplied = Vector3.zero;
			tween = null;
			// The next start begins with a rising half. While tweening, tweenIn is the running
			// half's direction, and Restart flips it before starting the next half.
			tweenIn = true;
		}
		isTweening = setTo;
	}

	void OnDestroy()
	{
		tween = null;
	}

	public bool X
	{
		get { return xValue; }
		set { xValue = value; }
	}
	public bool Y
	{
		get { return yValue; }
		set { yValue = value; }
	}
	public bool Z
	{
		get { return zValue; }
		set { zValue = value; }
	}
	public float XConst
	{
		get { return xConstDeltaPerSec; }
		set { xConstDeltaPerSec = value; }
	}
	public float YConst
	{
		get { return yConstDeltaPerSec; }
		set { yConstDeltaPerSec = value; }
	}
	public float ZConst
	{
		get { return zConstDeltaPerSec; }
		set { zConstDeltaPerSec = value; }
	}
	public float XVary
	{
		get { return xTweenMaxDeltaAddition; }
		set { xTweenMaxDeltaAddition = value; }
	}
	public float YVary
	{
		get { return yTweenMaxDeltaAddition; }
		set { yTweenMaxDeltaAddition = value; }
	}
	public float ZVary
	{
		get { return zTweenMaxDeltaAddition; }
		set { zTweenMaxDeltaAddition = value; }
	}
	public EaseType TweenAdditionEaseType
	{
		get { return tweenAdditionEaseType; }
		set { tweenAdditionEaseType = value; }
	}
	public float TweenInterval
	{
		get { return tweenInterval; }
		set { tweenInterval = value; }
	}
	/// <summary>
	/// Setting this directly starts and stops nothing; it only changes whether the next restart
	/// continues the cycle.
	/// </summary>
	public bool IsTweening
	{
		get { return isTweening; }
		set { isTweening = value; }
	}
}
