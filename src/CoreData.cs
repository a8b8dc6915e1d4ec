/*
 * Holds one core's serialized settings: rotation speeds, tween settings, attachment geometry, and
 * five arrays of events, each paired with an on/off flag. Init() writes fixed defaults, and
 * Init(CoreData) takes every field from another instance. AddCore in CoreFactory builds a fresh
 * instance with the second overload before handing it to a core. RegisterEventListener then
 * subscribes one listener, through Messenger, to every event held in the five arrays.
 */
using UnityEngine;
using Holoville.HOTween;

[System.Serializable]
public class CoreData
{
	[Header("Rotation Options:")]
	[Header("Constant Rotation in Degrees")]
	[SerializeField]
	[Range(-360f, 360f)]
	private float	constSpeedPSec;

	[SerializeField][Header("")]
	[Header("Additional Variable Rotation in Degrees")]
	[Range(-360f, 360f)]
	private float	varSpeedPSec;
	[SerializeField]
	private EaseType tweenAdditionEaseType;
	[SerializeField]
	[Range(0, 60f)]
	private float tweenInterval;
	[SerializeField]
	private bool isTweening;

	[SerializeField]
	[Header(" \n")]
	[Range (-5f, 5f)]
	private float	attachmentDistance;
	[Header(" \n")]
	[SerializeField]
	[Range (-5f, 5f)]
	private float	innerCircleRadius;


	
	[Header(" \n")]
	[Header("SwitchColours On Event (not implemented):")]
	[SerializeField]
	private bool 	switchColours;
	[SerializeField]
	private float	switchColourInterval;
	/// <summary>
	/// Any of the five event arrays may be null; RegisterEventListenerForEvents skips a null array
	/// rather than failing.
	/// </summary>
	[SerializeField]
	private Events[] switchColourEvents;
	
	[Header("Shuffle Attachments On Event (not implemented):")]
	[SerializeField]
	private bool 	shuffle;
	[SerializeField]
	private Events[] shuffleAttachmentEvents;
	
	[Header("Toggle Constant Speed On/Off On Event (not implemented):")]
	[SerializeField]
	private bool   toggleConstantSpeed;
	[SerializeField]
	private Events[] constantSpeedEvents;
	
	[Header("Toggle Variable Speed On/Off On Event (not implemented):")]
	[SerializeField]
	private bool   toggleVariableSpeed;
	[SerializeField]
	private Events[] variableSpeedFlipEvents;
	
	[Header("Toggle Direction Flip On/Off On Event (not implemented):")]
	[SerializeField]
	private bool   toggleDirectionFlip;
	[SerializeField]
	private Events[] directionFlipEvents;


	
	
	[SerializeField]
	private Vector2 		scale;
	[SerializeField]
	private Vector2			position;
	
	[SerializeField]
	private Vector2			attachmentScale;
	[SerializeField]
	private float			attachmentAngleSize;
	
	public float 	ConstSpeedPSec { get { return constSpeedPSec; } set { constSpeedPSec = value; } }
	public float	VarSpeedPSec { get { return varSpeedPSec; } set { varSpeedPSec = value; } }
	public float	AttachmentDistance { get { return attachmentDistance; } set { attachmentDistance = value; } }
	public float	InnerCircleRadius {get { return innerCircleRadius; } set { innerCircleRadius = value; } }

	public EaseType	TweenAdditionEaseType { get { return tweenAdditionEaseType; } set { tweenAdditionEaseType = value; } }
	public float	TweenInterval { get { return tweenInterval; } set { tweenInterval = value; } }

	public bool		SwitchColours { get {return switchColours; } set { switchColours = value; } }
	public bool		Shuffle { get {return shuffle; } set { shuffle = value; } }
	public bool		ToggleConstantSpeed { get {return toggleConstantSpeed; } set { toggleConstantSpeed = value; } }
	public bool		ToggleVariableSpeed { get {return toggleVariableSpeed; } set { toggleVariableSpeed = value; } }
	public bool		ToggleDirectionFlip { get {return toggleDirectionFlip; } set { toggleDirectionFlip = value; } }

	public bool 	IsTweening { get { return isTweening; } set { isTweening = value; }}

	public Vector2	Scale { get { return scale; } set { scale = value; } }
	public Vector2	Position { get { return position; } set { position = value; } }
	public Vector2	AttachmentScale { get { return attachmentScale; } set { attachmentScale = value; } }
	public float	AttachmentAngleSize { get { return attachmentAngleSize; } set { attachmentAngleSize = value; } }

	public float	SwitchColourInterval { get { return switchColourInterval; } set { switchColourInterval = value; } }
	/// <summary>
	/// Get-only, like three of the other event arrays: outside serialization, these arrays change
	/// only through Init(CoreData). DirectionFlipEvents is the one array with a setter.
	/// </summary>
	public Events[]	SwitchColourEvents { get { return switchColourEvents; } }
	public Events[] ShuffleAttachmentEvents { get { return shuffleAttachmentEvents; } }
	
	public Events[]	ConstantSpeedEvents { get { return constantSpeedEvents; } }
	public Events[] VariableSpeedFlipEvents { get { return variableSpeedFlipEvents; } }
	public Events[] DirectionFlipEvents { get { return directionFlipEvents; } set { directionFlipEvents = value; } }
	
	/// <summary>
	/// Writes defaults: unit scales, zero position, all speeds and intervals zero, both radii 1,
	/// Linear easing, flags off and directionFlipEvents null. shuffle, attachmentAngleSize and the
	/// other four event arrays are not touched here, so they keep whatever values they already had.
	/// </summary>
	public void  Init()
	{
		scale = attachmentScale = Vector2.one;
		position = Vector2.zero;
		switchColours = toggleConstantSpeed = toggleVariableSpeed = toggleDirectionFlip = isTweening = false;
		switchColourInterval = 0;
		directionFlipEvents = null;
		constSpeedPSec = varSpeedPSec = tweenInterval = 0;
		attachmentDistance = innerCircleRadius = 1f;
		tweenAdditionEaseType = EaseType.Linear;
	}
	/// <summary>
	/// Takes every field from coreInfo, so a null argument throws NullReferenceException on the
	/// first read, before anything is assigned. Vector2, float, bool and enum fields are value
	/// types, so later changes to coreInfo's values do not reach this instance.
	/// </summary>
	public void  Init(CoreData coreInfo)
	{
		this.scale = coreInfo.scale;
		this.attachmentAngleSize = coreInfo.attachmentAngleSize;
		this.attachmentScale = coreInfo.attachmentScale;
		this.position = coreInfo.position;
		this.switchColours = coreInfo.switchColours;
		this.shuffle = coreInfo.shuffle;
		this.toggleConstantSpeed = coreInfo.toggleConstantSpeed;
		this.toggleVariableSpeed = coreInfo.toggleVariableSpeed;
		this.toggleDirectionFlip = coreInfo.toggleDirectionFlip;
		
		this.switchColourInterval = coreInfo.switchColourInterval;
		// Each of the five event arrays is passed through Helper.DuplicateArray rather than
		// assigned directly.
		this.switchColourEvents = Helper.DuplicateArray<Events>(coreInfo.switchColourEvents);
		
		this.shuffleAttachmentEvents = Helper.DuplicateArray<Events>(coreInfo.shuffleAttachmentEvents);
		
		this.constantSpeedEvents = Helper.DuplicateArray<Events>(coreInfo.constantSpeedEvents);
		
		this.variableSpeedFlipEvents = Helper.DuplicateArray<Events>(coreInfo.variableSpeedFlipEvents);
		
		this.directionFlipEvents = Helper.DuplicateArray<Events>(coreInfo.directionFlipEvents);
		
		this.constSpeedPSec = coreInfo.constSpeedPSec;
		this.varSpeedPSec = coreInfo.varSpeedPSec;
		this.tweenInterval = coreInfo.tweenInterval;
		this.isTweening = coreInfo.isTweening;

		this.attachmentDistance = coreInfo.attachmentDistance;
		this.innerCircleRadius = coreInfo.innerCircleRadius;

		this.tweenAdditionEaseType = coreInfo.tweenAdditionEaseType;
	}

	/// <summary>
	/// Walks the five arrays in a fixed order: colour switch, shuffle, constant speed, variable
	/// speed, then direction flip. An event listed in two arrays therefore leads to two AddListener
	/// calls for the same listener.
	/// </summary>
	public void RegisterEventListener(IEventListener listener)
	{
		RegisterEventListenerForEvents (listener, switchColourEvents);
		RegisterEventListenerForEvents (listener, shuffleAttachmentEvents);
		RegisterEventListenerForEvents (listener, constantSpeedEvents);
		RegisterEventListenerForEvents (listener, variableSpeedFlipEvents);
		RegisterEventListenerForEvents (listener, directionFlipEvents);
	}

	/// <summary>
	/// Returns at once for a null array and does nothing for an empty one. Otherwise it makes one
	/// Messenger.AddListener call per element, in array order, so a duplicated entry repeats the
	/// call.
	/// </summary>
	public static void RegisterEventListenerForEvents(IEventListener listener, Events[] events)
	{
		if (events == null)
			return;
		int count = events.Length;
		for (int i = 0; i < count; i++) {
			Messenger.AddListener(listener, events[i]);
		}
	}
}
