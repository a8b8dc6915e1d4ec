/*
 * Drives up to four separate animation chains on a UI object (scale, move, colour fade and
 * rotation) from the settings in a MessageScriptableObject. ApplyBehaviour finds or adds a named
 * tween component for each in, hold and out phase whose duration is above zero. It starts the
 * first phase and links each later phase to the completion of the one before it. It also records
 * each chain's first and last components, so a loop can link the last back to the first; the loop
 * properties add or remove that link at run time. StopTween, Reset and RemoveBehaviour stop,
 * rewind or detach tweens matched by the behaviour's tween names or by fixed popup names.
 * IsTweening checks those same names, so Init does not restart a running animation.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI tween graphic.
/// Base class for all behaviours for tweening graphic elements like UIImage and UIText.
/// 
/// Can tween:
///     Colour
///     Movement
///     Scale
///     Rotation
/// 
/// Can be set to loop on init, setting to loop uses auto-chaining to supply looping.
/// 
/// Tweening uses the HOTween framework - https://github.com/Demigiant/dotween 
/// </summary>

public abstract class UITweenGraphic : MonoBehaviour
{
	/// <summary>
	/// Behaviour whose tween names and settings drive every chain. ApplyBehaviour stores the
	/// behaviour it applied here, and RemoveBehaviour sets this to null.
	/// </summary>
	[SerializeField] protected MessageScriptableObject messageBehaviour;
	/// <summary>
	/// When set, every enable resets this object and then reapplies the stored behaviour with
	/// forced reapply.
	/// </summary>
	[SerializeField] protected bool activateBehaviourOnEnable;

	//These will be obsolete
	[SerializeField] protected Color startColour;
	[SerializeField] protected Color endColour;
	[SerializeField] protected float colourLerpDelay ; // wait before initial balance update
	[SerializeField] protected float colourLerpDuration;

	[SerializeField] protected float myEnableTime;

	/// <summary>
	/// Loop flags for the four chains. ApplyBehaviour overwrites each flag from the behaviour when
	/// that chain is built, while the public properties also relink the chain already built.
	/// </summary>
	[SerializeField] protected bool scaleLoop;
	[SerializeField] protected bool moveLoop;
	[SerializeField] protected bool colorLoop;
	[SerializeField] protected bool rotationLoop;

	/// <summary>
	/// Set true only at the end of ApplyBehaviour. While true, ApplyBehaviour without forceReApply
	/// returns at once, and RemoveBehaviour is allowed to reset the tweens.
	/// </summary>
	protected bool isBehaviourApplied = false;

	/// <summary>
	/// When set, the colour phases use specialColour wherever they would use the behaviour's main
	/// colour. StopTween clears the flag but leaves the stored colour as it is.
	/// </summary>
	protected bool useSpecialColour = false;
	protected Color specialColour = Color.white;

	/// <summary>
	/// First and last components of each chain, filled in by ApplyBehaviour. Linking the last one's
	/// completion to the first one's start makes a loop.
	/// </summary>
	public HotTweener firstAvailableScaleTween = null;
	public HotTweener lastAvailableScaleTween = null;
	public HotTweener firstAvailableMoveTween = null;
	public HotTweener lastAvailableMoveTween = null;
	public HotTweenColor firstAvailableColourTween = null;
	public HotTweenColor lastAvailableColourTween = null;
	public RotateToPosition firstAvailableRotationTween = null;
	public RotateToPosition lastAvailableRotationTween = null;

	public MessageScriptableObject MessageBehaviour
	{
		get
		{
			return messageBehaviour;
		}
		set
		{
			messageBehaviour = value;
		}
	}

	public bool ScaleLoop
	{
		get
		{
			return scaleLoop;
		}
		set
		{
			// Changes act only on a real transition, so setting the same value again adds or
			// clears nothing. The last tween's completion actions hold the link back to the first,
			// so clearing them ends the chain once the last tween finishes.
			if (scaleLoop && !value)
			{
				if (lastAvailableScaleTween != null)
				{
					lastAvailableScaleTween.ClearCompletionEvents();
				}
			}
			else if (!scaleLoop && value)
			{
				// Turning the loop on needs both chain ends. Without them, only the flag changes.
				if (lastAvailableScaleTween != null && firstAvailableScaleTween != null)
				{
					lastAvailableScaleTween.AddScaleCompletionAction(firstAvailableScaleTween.StartScale);
				}
			}

			scaleLoop = value;
		}
	}

	public bool MoveLoop
	{
		get
		{
			return moveLoop;
		}
		set
		{

			// Turning the loop off clears every completion event on the last move tween.
			if (moveLoop && !value)
			{
				if (lastAvailableMoveTween != null)
				{
					lastAvailableMoveTween.ClearCompletionEvents();
				}
			}
			else if (!moveLoop && value)
			{
				// Turning the loop on makes the last move tween's completion call the first one's
				// StartMove. If either end is missing, only the flag changes.
				if (lastAvailableMoveTween != null && firstAvailableMoveTween != null)
				{
					lastAvailableMoveTween.AddTranslateCompletionAction(firstAvailableMoveTween.StartMove);
				}
			}

			moveLoop = value;
		}
	}

	public bool ColorLoop
	{
		get
		{
			return colorLoop;
		}
		set
		{
			// Turning the loop off clears the completion actions of the last colour tween.
			if (colorLoop && !value)
			{
				if (lastAvailableColourTween != null)
				{
					lastAvailableColourTween.ClearCompletionActions();
				}
			}
			else if (!colorLoop && value)
			{
				// Turning the loop on makes the last colour tween's completion restart the first
				// fade. If either end is missing, only the flag changes.
				if (lastAvailableColourTween != null && firstAvailableColourTween != null)
				{
					lastAvailableColourTween.AddCompletionAction(firstAvailableColourTween.StartColorFade);
				}
			}

			colorLoop = value;
		}
	}

	public bool RotationLoop
	{
		get
		{
			return rotationLoop;
		}
		set
		{
			// The rotation chain has a single callback slot, which the loop fills or empties.
			if (rotationLoop && !value)
			{
				if (lastAvailableRotationTween != null)
				{
					lastAvailableRotationTween.CallBackWhenFinished = null;
				}
			}
			else if (!rotationLoop && value)
			{
               // Assigning the callback replaces whatever the last rotation tween would otherwise
               // start when it finishes.
               if (lastAvailableRotationTween != null && firstAvailableRotationTween != null)
				{
					lastAvailableRotationTween.CallBackWhenFinished = firstAvailableRotationTween.StartTween;
				}
			}

			rotationLoop = value;
		}
	}

	public bool IsBehaviourApplied
	{
		get
		{
			return isBehaviourApplied;
		}
	}

	protected virtual void Awake ()
	{
	}

	protected virtual void Start () {
		

	}

	/// <summary>
	/// Reset(true) clears the applied flag first, so its RemoveBehaviour call returns early and
	/// messageBehaviour survives for Init to reapply.
	/// </summary>
	void OnEnable ()
	{
		if (activateBehaviourOnEnable)
		{
			Reset(true);
			Init(true);
		}
	}

	/// <summary>
	/// Returns with no change while any matched scale, move or rotation tween is running. Otherwise
	/// it zeroes the anchored position and sets local scale to one before applying
	/// messageBehaviour.
	/// </summary>
	public virtual void Init (bool reApplyBehaviour)
	{

		if (IsTweening)
		{
			return;
		}
		//Arrange in order to parent
		RectTransform rt = GetComponent<RectTransform>();
		transform.SetParent(transform.parent);
		rt.anchoredPosition = Vector2.zero;
		transform.localScale = Vector3.one;

		ApplyBehaviour(messageBehaviour, reApplyBehaviour);
	}

	/// <summary>
	/// With forceStop, the applied flag is cleared before RemoveBehaviour runs, so RemoveBehaviour
	/// returns early: only StopTween takes effect and messageBehaviour is kept. Without forceStop,
	/// the tweens are also reset and the behaviour is detached.
	/// </summary>
	public virtual void Reset(bool forceStop = false)
	{
		if (forceStop)
		{
			isBehaviourApplied = false;
		}
		StopTween();
		RemoveBehaviour(messageBehaviour);
	}

	/// <summary>
	/// Matches HotTweener components by the current behaviour's move and scale tween names, or by
	/// the fixed popup names, which match even when messageBehaviour is null. Each match is stopped
	/// and snapped to its end state.
	/// </summary>
	public void StopTween()
	{
		HotTweener[] scaleTweens = GetComponents<HotTweener>();

		for (int i = 0; i < scaleTweens.Length; i++)
		{
			if ((messageBehaviour != null
					&& (scaleTweens[i].TweenName == messageBehaviour.tweenNameMoveIn
						|| scaleTweens[i].TweenName == messageBehaviour.tweenNameMoveHold
						|| scaleTweens[i].TweenName == messageBehaviour.tweenNameMoveOut))
					|| scaleTweens[i].TweenName == "Main Popup Move" )
			{

				scaleTweens[i].StopTween();
				scaleTweens[i].SetToEnd();
			}

			if ((messageBehaviour != null
					&& (scaleTweens[i].TweenName == messageBehaviour.tweenNameScaleIn
						|| scaleTweens[i].TweenName == messageBehaviour.tweenNameScaleHold
						|| scaleTweens[i].TweenName == messageBehaviour.tweenNameScaleOut))
					|| scaleTweens[i].TweenName == "Main Popup Scale" )
			{

				scaleTweens[i].StopTween();
				scaleTweens[i].SetToEnd();
			}
		}

		// Matching rotation tweens are reset rather than stopped and snapped to their end.
		RotateToPosition[] rotationTweens = GetComponents<RotateToPosition>();

		for (int i = 0; i < rotationTweens.Length; i++)
		{
			if ((messageBehaviour != null
					&& (rotationTweens[i].TweenName == messageBehaviour.tweenNameRotateIn
						|| rotationTweens[i].TweenName == messageBehaviour.tweenNameRotateHold
						|| rotationTweens[i].TweenName == messageBehaviour.tweenNameRotateOut))
					|| rotationTweens[i].TweenName == "Main Popup Rotate" )
			{

				rotationTweens[i].Reset();
			}
		}

		// With the flag cleared, the next ApplyBehaviour goes back to the behaviour's main colour.
		RemoveSpecialColour();

		// Only the two scale chain ends are dropped here; the move, colour and rotation ends keep
		// their earlier components.
		firstAvailableScaleTween = null;
		lastAvailableScaleTween = null;
	}

	/// <summary>
	/// Reapplies the stored behaviour with forced reapply, restarting its chains. It does nothing
	/// when no behaviour is stored.
	/// </summary>
	public void StartTween()
	{
		if (messageBehaviour != null)
		{
			ApplyBehaviour(messageBehaviour, true);
		}
	}

	/// <summary>
	/// Scans the same name sets StopTween uses. It returns true as soon as one matching HotTweener
	/// is tweening or one matching rotation tween is spinning. Colour tweens are not checked.
	/// </summary>
	public bool IsTweening
	{
		get
		{
			HotTweener[] scaleTweens = GetComponents<HotTweener>();
			for (int i = 0; i < scaleTweens.Length; i++)
			{
				if ((messageBehaviour != null
					&& (scaleTweens[i].TweenName == messageBehaviour.tweenNameScaleIn
						|| scaleTweens[i].TweenName == messageBehaviour.tweenNameScaleHold
						|| scaleTweens[i].TweenName == messageBehaviour.tweenNameScaleOut))
					|| scaleTweens[i].TweenName == "Main Popup Scale")
				{
					if (scaleTweens[i].IsTweening)
					{
						return true;
					}
				}

				if ((messageBehaviour != null
					&& (scaleTweens[i].TweenName == messageBehaviour.tweenNameMoveIn
						|| scaleTweens[i].TweenName == messageBehaviour.tweenNameMoveHold
						|| scaleTweens[i].TweenName == messageBehaviour.tweenNameMoveOut))
					|| scaleTweens[i].TweenName == "Main Popup Move")
				{
					if (scaleTweens[i].IsTweening)
					{
						return true;
					}
				}
			}

			RotateToPosition[] rotationTweens = GetComponents<RotateToPosition>();
			for (int i = 0; i < rotationTweens.Length; i++)
			{
				if ((messageBehaviour != null
					&& (rotationTweens[i].TweenName == messageBehaviour.tweenNameRotateIn
						|| rotationTweens[i].TweenName == messageBehaviour.tweenNameRotateHold
						|| rotationTweens[i].TweenName == messageBehaviour.tweenNameRotateOut))
					|| rotationTweens[i].TweenName == "Main Popup Rotate")
				{
					if (rotationTweens[i].IsSpinning)
					{
						return true;
					}
				}
			}

			return false;
		}
	}

	/// <summary>
	/// Only stores the colour, which takes effect on the next ApplyBehaviour. With no argument, the
	/// colour is default(Color), which is transparent black (0,0,0,0).
	/// </summary>
	public void ApplySpecialColour(Color specialMainColour = default(Color))
	{
		useSpecialColour = true;
		specialColour = specialMainColour;
	}

	/// <summary>
	/// Does nothing unless a behaviour is applied. Otherwise it resets every Tweener on the object,
	/// not only those named by a behaviour, then clears the applied flag and the stored behaviour.
	/// </summary>
	public void RemoveBehaviour (MessageScriptableObject behaviour)
	{
		if (!isBehaviourApplied)
		{
			return;
		}

		Tweener[] tweens = GetComponents<Tweener>();

		for (int i = 0; i < tweens.Length; i++)
		{
			tweens[i].Reset();
		}

		isBehaviourApplied = false;
		messageBehaviour = null;
	}

	public void RemoveSpecialColour()
	{
		useSpecialColour = false;
	}

	/// <summary>
	/// Returns the component of the given type whose TweenName equals name, and adds a new one with
	/// that name when none matches. For example, with HotTweeners named "A" and "B", asking for "C"
	/// adds a third component, while asking for "A" returns the existing one. A null object or an
	/// empty name gives null.
	/// </summary>
	protected TweenerComp GetTweenComponent<TweenerComp>(GameObject source, string name) where TweenerComp : Tweener
	{
		if (source == null ||
			string.IsNullOrEmpty(name))
		{
			return null;
		}

		List<TweenerComp> tweens = new List<TweenerComp>();
		source.GetComponents<TweenerComp>(tweens);

		if (tweens.Count == 0)
		{
			TweenerComp newComp = source.AddComponent<TweenerComp>();
			newComp.TweenName = name;

			return newComp;
		}

		TweenerComp comp = tweens.Find((x) => x.TweenName == name);

		if (comp != null)
		{
			return comp;
		}

		TweenerComp newComp2 = source.AddComponent<TweenerComp>();
		newComp2.TweenName = name;

		return newComp2;
	}

	/// <summary>
	/// Returns early for a null behaviour, or when a behaviour is already applied and forceReApply
	/// is false. Each phase of each enabled chain is built only when its duration is above zero.
	/// The first phase built starts at once, and each later phase is started by the completion of
	/// the one before it.
	/// </summary>
	public virtual void ApplyBehaviour (MessageScriptableObject behaviour, bool forceReApply)
	{
		if (behaviour == null || (isBehaviourApplied && !forceReApply))
		{
			return;
		}
		
		#region Scale
		if (behaviour.scale)
		{
			HotTweener scaleIn = null, scaleHold = null, scaleOut = null;

			scaleLoop = behaviour.loopScale;

			if ( behaviour.scaleInDuration > 0 )
			{
				scaleIn = GetTweenComponent<HotTweener>(this.gameObject, behaviour.tweenNameScaleIn);

				// The first phase is recorded only while the field is null, so a component kept
				// from an earlier call stays in place.
				if (firstAvailableScaleTween == null)
				{
					firstAvailableScaleTween = scaleIn;
				}

				if (scaleIn != null)
				{
					lastAvailableScaleTween = scaleIn;

					scaleIn.EaseType = behaviour.easeTypeScaleIn;
					scaleIn.OriginalScale = behaviour.startScale;
					scaleIn.TargetScale = behaviour.mainScale;
					scaleIn.TweenDuration = behaviour.scaleInDuration;

					scaleIn.enabled = true;
					scaleIn.StartTween(false, true);
				}
			}

			// Example: scaleInDuration 0.3, scaleHoldDuration 0 and scaleOutDuration 0.2 skip the
			// hold. The out phase is then added to scale-in's completion and runs from mainScale
			// to endScale.
			if (behaviour.scaleHoldDuration > 0)
			{
				scaleHold = GetTweenComponent<HotTweener>(this.gameObject, behaviour.tweenNameScaleHold);
				if (firstAvailableScaleTween == null)
				{
					firstAvailableScaleTween = scaleHold;
				}

				if (scaleHold != null)
				{
					lastAvailableScaleTween = scaleHold;

					scaleHold.EaseType = behaviour.easeTypeScaleHold;
					// The hold uses mainScale at both ends, so the size stays the same for its
					// duration.
					scaleHold.OriginalScale = behaviour.mainScale;
					scaleHold.TargetScale = behaviour.mainScale;
					scaleHold.TweenDuration = behaviour.scaleHoldDuration;

					scaleHold.enabled = false;

					if (scaleIn)
					{
						scaleIn.AddScaleCompletionAction(scaleHold.StartScale);
					}
					else
					{
						scaleHold.StartTween(false, true);
					}
				}
			}

			if (behaviour.scaleOutDuration > 0)
			{
				scaleOut = GetTweenComponent<HotTweener>(this.gameObject, behaviour.tweenNameScaleOut);
				if (firstAvailableScaleTween == null)
				{
					firstAvailableScaleTween = scaleOut;
				}

				if (scaleOut != null)
				{
					lastAvailableScaleTween = scaleOut;

					scaleOut.EaseType = behaviour.easeTypeScaleOut;
					scaleOut.OriginalScale = behaviour.mainScale;
					scaleOut.TargetScale = behaviour.endScale;
					scaleOut.TweenDuration = behaviour.scaleOutDuration;

					scaleOut.enabled = false;
					
					if (scaleHold)
					{
						scaleHold.AddScaleCompletionAction(scaleOut.StartScale);
					}
					else if (scaleIn != null)
					{
						scaleIn.AddScaleCompletionAction(scaleOut.StartScale);
					}
					else
					{
						scaleOut.StartTween(false, true);
					}
				}
			}

			// Looping links the last phase's completion back to the first phase's start; with a
			// single phase, that phase restarts itself.
			if (scaleLoop && lastAvailableScaleTween != null)
			{
				lastAvailableScaleTween.AddScaleCompletionAction(firstAvailableScaleTween.StartScale);
			}
		}
		#endregion

		#region Move
		if (behaviour.move)
		{
			HotTweener moveIn = null, moveHold = null, moveOut = null;

			Vector3 adjustmentVector = Vector3.zero;

			// One random horizontal offset is added to every move phase, so all phases shift by
			// the same amount. Example: a width of 1080 and a margin fraction of 0.2 give a half
			// width of 540, so the offset falls between -108 and 108 pixels.
			if (behaviour.varyXPosition)
			{
				float halfScreenWidth = Screen.width * 0.5f;
				adjustmentVector.x = UnityEngine.Random.Range(-halfScreenWidth * behaviour.xPosMarginFractionOfScreen, halfScreenWidth * behaviour.xPosMarginFractionOfScreen);
			}

			moveLoop = behaviour.loopMove;

			if (behaviour.moveInDuration > 0)
			{
				moveIn = GetTweenComponent<HotTweener>(this.gameObject, behaviour.tweenNameMoveIn);

				if (firstAvailableMoveTween == null)
				{
					firstAvailableMoveTween = moveIn;
				}

				if (moveIn != null)
				{
					moveIn.EaseType = behaviour.easeTypeMoveIn;
					moveIn.OriginalPosition = behaviour.startPosition + adjustmentVector;
					moveIn.TargetPosition = behaviour.mainPosition + adjustmentVector;
					moveIn.TweenDuration = behaviour.moveInDuration;

					moveIn.enabled = true;
					moveIn.StartTween(true, false);

					lastAvailableMoveTween = moveIn;
				}
			}

			if (behaviour.moveHoldDuration > 0)
			{
				moveHold = GetTweenComponent<HotTweener>(this.gameObject, behaviour.tweenNameMoveHold);
				if (firstAvailableMoveTween == null)
				{
					firstAvailableMoveTween = moveHold;
				}

				if (moveHold != null)
				{
					moveHold.EaseType = behaviour.easeTypeMoveHold;
					moveHold.OriginalPosition = (behaviour.mainPosition + adjustmentVector);
					moveHold.TargetPosition = (behaviour.mainPosition + adjustmentVector);
					moveHold.TweenDuration = behaviour.moveHoldDuration;

					moveHold.enabled = true;

					lastAvailableMoveTween = moveHold;

					if (moveIn)
					{
						moveIn.AddTranslateCompletionAction(moveHold.StartMove);
					}
					else
					{
						moveHold.StartTween(true, false);
					}
				}
			}

			if (behaviour.moveOutDuration > 0)
			{
				moveOut = GetTweenComponent<HotTweener>(this.gameObject, behaviour.tweenNameMoveOut);
				if (firstAvailableMoveTween == null)
				{
					firstAvailableMoveTween = moveOut;
				}

				if (moveOut != null)
				{
					moveOut.EaseType = behaviour.easeTypeMoveOut;
					moveOut.OriginalPosition = (behaviour.mainPosition + adjustmentVector);
					moveOut.TargetPosition = (behaviour.endPosition + adjustmentVector);
					moveOut.TweenDuration = behaviour.moveOutDuration;

					lastAvailableMoveTween = moveOut;

					// Move-out follows the hold when there is one, otherwise move-in, and
					// otherwise it starts at once.
					if (moveHold)
					{
						moveHold.AddTranslateCompletionAction(moveOut.StartMove);
					}
					else if (moveIn != null)
					{
						moveIn.AddTranslateCompletionAction(moveOut.StartMove);
					}
					else
					{
						moveOut.StartTween(true, false);
					}
				}
			}

			// Looping makes the last move phase's completion call the first one's StartMove.
			if (moveLoop && lastAvailableMoveTween != null)
			{
				lastAvailableMoveTween.AddTranslateCompletionAction(firstAvailableMoveTween.StartMove);
			}
		}
		#endregion

		#region Fades
		if (behaviour.colorFade)
		{
			HotTweenColor colorIn = null, colorHold = null, colorOut = null;

			colorLoop = behaviour.loopColour;

			if (behaviour.fadeInDuration > 0 )
			{
				colorIn = GetTweenComponent<HotTweenColor>(this.gameObject, behaviour.tweenNameColorIn);

				if (firstAvailableColourTween == null)
				{
					firstAvailableColourTween = colorIn;
				}

				if (colorIn != null)
				{
					colorIn.EaseType = behaviour.easeTypeColorIn;
					colorIn.OriginalColor = behaviour.startColour;
					// The fade-in target, both ends of the hold and the start of the fade-out use
					// specialColour when it was set before this call.
					colorIn.TargetColor = useSpecialColour ? specialColour : behaviour.mainColour;
					colorIn.TweenDuration = behaviour.fadeInDuration;

					// Colour tweens start through StartColorFade and are chained with
					// AddCompletionAction, rather than through the HotTweener calls.
					colorIn.StartColorFade();

					lastAvailableColourTween = colorIn;
				}
			}

			if (behaviour.fadeHoldDuration > 0)
			{
				colorHold = GetTweenComponent<HotTweenColor>(this.gameObject, behaviour.tweenNameColorHold);
				if (firstAvailableColourTween == null)
				{
					firstAvailableColourTween = colorHold;
				}

				if (colorHold != null)
				{
					colorHold.EaseType = behaviour.easeTypeColorHold;
					colorHold.OriginalColor = useSpecialColour ? specialColour : behaviour.mainColour;
					colorHold.TargetColor = useSpecialColour ? specialColour : behaviour.mainColour;
					colorHold.TweenDuration = behaviour.fadeHoldDuration;

					lastAvailableColourTween = colorHold;

					if (colorIn != null)
					{
						colorIn.AddCompletionAction(colorHold.StartColorFade);
					}
					else
					{
						colorHold.StartColorFade();
					}
				}
			}

			if (behaviour.fadeOutDuration > 0)
			{
				colorOut = GetTweenComponent<HotTweenColor>(this.gameObject, behaviour.tweenNameColorOut);

				if (firstAvailableColourTween == null)
				{
					firstAvailableColourTween = colorOut;
				}

				if (colorOut != null)
				{
					colorOut.EaseType = behaviour.easeTypeColorOut;

					colorOut.OriginalColor = useSpecialColour ? specialColour : behaviour.mainColour;
					colorOut.TargetColor = behaviour.endColour;
					colorOut.TweenDuration = behaviour.fadeOutDuration;

					lastAvailableColourTween = colorOut;

					if (colorHold != null)
					{
						colorHold.AddCompletionAction(colorOut.StartColorFade);
					}
					else if (colorIn != null)
					{
						colorIn.AddCompletionAction(colorOut.StartColorFade);

					}
					else
					{
						colorOut.StartColorFade();
					}
				}
			}

			// Looping adds the first fade's start to the last colour phase's completion actions.
			if (colorLoop && lastAvailableColourTween != null)
			{
				lastAvailableColourTween.AddCompletionAction(firstAvailableColourTween.StartColorFade);
			}

		}
		#endregion

		#region Rotate Tweener methods
		if (behaviour.rotate)
		{
			RotateToPosition rotateIn = null, rotateHold = null, rotateOut = null;

			// This variance stays 0 here, so the terms that add it leave the behaviour's angles
			// unchanged.
			float scaleRotationVariance = 0;

			rotationLoop = behaviour.loopRotation;

			if (behaviour.rotateInDuration > 0)
			{
				rotateIn = GetTweenComponent<RotateToPosition>(this.gameObject, behaviour.tweenNameRotateIn);

				if (firstAvailableRotationTween == null)
				{
					firstAvailableRotationTween = rotateIn;
				}

				if (rotateIn != null)
				{
					rotateIn.EaseType = behaviour.easeTypeRotateIn;
					// Rotation values act on the z axis only. Every rotation phase gets
					// ResetOnDisable and ResetOnEnable set.
					rotateIn.SetStartRotation(new Vector3(0, 0, behaviour.startRotation + scaleRotationVariance), true);
					rotateIn.RotationToTravel = behaviour.mainRotation + scaleRotationVariance;
					rotateIn.TimeToTarget = behaviour.rotateInDuration;
					rotateIn.ResetOnDisable = rotateIn.ResetOnEnable = true;

					rotateIn.enabled = true;
					rotateIn.SetTween(true);

					lastAvailableRotationTween = rotateIn;
				}
			}

			if (behaviour.rotateHoldDuration > 0)
			{
				rotateHold = GetTweenComponent<RotateToPosition>(this.gameObject, behaviour.tweenNameRotateHold);
				if (firstAvailableRotationTween == null)
				{
					firstAvailableRotationTween = rotateHold;
				}

				if (rotateHold != null)
				{
					rotateHold.EaseType = behaviour.easeTypeRotateHold;
					// The hold starts where rotate-in ends, or at the main rotation without one.
					rotateHold.StartRotation = rotateIn != null ? rotateIn.RotationToTravel : behaviour.mainRotation + scaleRotationVariance;
					// The hold uses the same value for its start and its travel, just as the scale
					// and move holds use one value at both ends.
					rotateHold.RotationToTravel = rotateHold.StartRotation;

					rotateHold.TimeToTarget = behaviour.rotateHoldDuration;
					rotateHold.ResetOnDisable = rotateHold.ResetOnEnable = true;

					rotateHold.enabled = true;

					lastAvailableRotationTween = rotateHold;

					// Each rotation tween has a single CallBackWhenFinished slot, so chaining
					// assigns the slot rather than adding to a list.
					if (rotateIn != null)
					{
						rotateIn.CallBackWhenFinished = rotateHold.StartTween;
					}
					else
					{
						rotateHold.SetTween(true);
					}
				}
			}

			if (behaviour.rotateOutDuration > 0)
			{
				rotateOut = GetTweenComponent<RotateToPosition>(this.gameObject, behaviour.tweenNameRotateOut);
				if (firstAvailableRotationTween == null)
				{
					firstAvailableRotationTween = rotateOut;
				}

				if (rotateOut != null)
				{
					rotateOut.EaseType = behaviour.easeTypeRotateOut;
					// Rotate-out starts where the earlier phase ends, or at the main rotation
					// without one.
					rotateOut.StartRotation = rotateHold != null ? rotateHold.RotationToTravel : rotateIn != null ? rotateIn.RotationToTravel : behaviour.mainRotation + scaleRotationVariance;
					rotateOut.RotationToTravel = behaviour.endRotation + scaleRotationVariance;
					rotateOut.TimeToTarget = behaviour.rotateOutDuration;
					rotateOut.ResetOnDisable = rotateOut.ResetOnEnable = true;

					rotateOut.enabled = true;

					lastAvailableRotationTween = rotateOut;

					if (rotateHold != null)
					{
						rotateHold.CallBackWhenFinished = rotateOut.StartTween;                        
					}
					else if (rotateIn != null)
					{
						rotateIn.CallBackWhenFinished = rotateOut.StartTween;						
					}
					else
					{
						// A lone rotate-out starts with StartTween(), whereas rotate-in and a
						// first hold start with SetTween(true).
						rotateOut.StartTween();
					}
				}
			}

			// Looping overwrites the last tween's single callback. For example, a rotate-in with
			// no later phases restarts itself.
			if (rotationLoop && lastAvailableRotationTween != null)
			{
				lastAvailableRotationTween.CallBackWhenFinished = firstAvailableRotationTween.StartTween;
			}
		}
		#endregion

		// The flag and the stored behaviour are set only after every chain is built, so the early
		// return above leaves both unchanged.
		isBehaviourApplied = true;
		messageBehaviour = behaviour;
	}
}
