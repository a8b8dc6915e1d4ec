/*
 * Computes a per-axis delta each frame from a constant rate plus a tween-scaled extra rate and
 * hands it to ApplyTransform, which does nothing here, so subclasses decide how to use it. A
 * coroutine plays TweenVar halves, rising 0 to 1 then falling 1 to 0, with
 * RestartTransformCoroutine chaining them. Between halves Update passes tween value 0, so the
 * constant rates keep applying. SetTween(false) stops nothing directly: the running half finishes,
 * and the cycle ends after the next falling half completes.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.Advertisements;
using Holoville.HOTween;

public abstract class TransformRigidbody2D : MonoBehaviour, ITransformOverTime
{
	[SerializeField]
	[RangeAttribute(-360f,360f)]
	[HeaderAttribute("Constant Rotation in Degrees")]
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
	/// Example: constant 20, addition 10 and tween value 1 give 20 + 10 * 2 = 40 per second on that
	/// axis.
	/// </summary>
	[SerializeField]
	[HeaderAttribute("Tweened Rotation in Degrees (Added)")]
	[RangeAttribute(-360f,360f)]
	protected float xTweenMaxDeltaAddition;
	[SerializeField]
	[RangeAttribute(-360f,360f)]
	protected float yTweenMaxDeltaAddition;
	[RangeAttribute(-360f,360f)]
	[SerializeField]
	protected float zTweenMaxDeltaAddition;
	/// <summary>
	/// Unselected axes stay zero in each delta and are not negated by FlipDirection.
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
	[SerializeField]
	protected float tweenInterval = 1f;
	[SerializeField]
	private bool isTweening;
	/// <summary>
	/// Direction read when a half starts; true makes it rise from 0 to 1.
	/// </summary>
	private bool tweenIn = true;
	private bool isCoroutineRunning = false;
	private TweenVar tween = null;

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
	void Start()
	{
		// Starts the first rising half only when isTweening was set; there is no OnEnable handler
		// to restart it.
		SetTween(isTweening);
	}
	
	void Update()
	{
		if (tween != null && isCoroutineRunning)
		{
			UpdateTransform(tween.value);
		}
		else
		{
			// Idle frames still call UpdateTransform, so the constant rates move the object
			// without a tween.
			UpdateTransform(0f);
		}
	}

	public IEnumerator TweeningTransform()
	{
		isCoroutineRunning = true;
		// Each half lasts tweenInterval * 0.5, for example 0.5 seconds at the default of 1.
		tween = new TweenVar(tweenIn ? 0f : 1f, tweenIn ? 1f : 0f, tweenInterval * 0.5f, tweenAdditionEaseType);
		
		float dt = 0f;
		
		yield return new WaitForSeconds(0f);
		
		while (tween.elapsed < tween.duration)
		{
			yield return new WaitForEndOfFrame();
			// Passes the total time since the half began, not the frame delta.
			dt += Time.deltaTime; 
			tween.Update(dt);
		}

		// Cleared before restarting so the restart check sees no running half.
		isCoroutineRunning = false;
		
		RestartTransformCoroutine();
	}
	
	protected void RestartTransformCoroutine()
	{
		tweenIn = !tweenIn;
		
		// Example: after SetTween(false) during a rising half, tweenIn turns false and the falling
		// half still runs; after it, tweenIn is true and nothing restarts.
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
		
		// Called even with no axis selected, passing a zero vector.
		ApplyTransform(ret);
	}

	public virtual void ApplyTransform(Vector3 transf)
	{
	}

	public void SetTween(bool setTo)
	{
		// Starting is skipped while a half runs or the object is inactive, but isTweening is
		// always stored.
		if (setTo && !isCoroutineRunning && gameObject.activeInHierarchy)
		{
			StartCoroutine(TweeningTransform());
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
	public bool IsTweening
	{
		get { return isTweening; }
		set { isTweening = value; }
	}
}
