using UnityEngine;
using States;

/// <summary>
/// The launched ball. It keeps its BallHistory while in flight and reports how the shot ended: a
/// digested ball is a hit, an exploded one a miss, and both go back to the launcher.
/// </summary>
[RequireComponent(typeof(SpriteRenderer))]
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(StateMachine))]
public class Ball : MonoBehaviour
{
	[SerializeField]
	private AudioClip audioClipLaunch;

	private int colourType = Helper.ToInt(ColourTypes.kFail);
	private bool isJoker;
	private int launchCount;
	private Funnel funnel;
	private BallHistory history = new BallHistory();

	private SpriteRenderer sprRenderer;
	private Rigidbody2D rigidBody;
	private StateMachine stateMachine;
	private BallLauncher launcher;

	public SpriteRenderer SprRenderer
	{
		get
		{
			if (sprRenderer == null)
			{
				sprRenderer = GetComponent<SpriteRenderer>();
			}
			return sprRenderer;
		}
	}

	public Rigidbody2D RigidBody
	{
		get
		{
			if (rigidBody == null)
			{
				rigidBody = GetComponent<Rigidbody2D>();
			}
			return rigidBody;
		}
	}

	public StateMachine StateMachine
	{
		get
		{
			if (stateMachine == null)
			{
				stateMachine = GetComponent<StateMachine>();
			}
			return stateMachine;
		}
	}

	BallLauncher Launcher
	{
		get
		{
			if (launcher == null)
			{
				launcher = GetComponentInParent<BallLauncher>(true);
			}
			return launcher;
		}
	}

	public AudioClip AudioClipLaunch { get { return audioClipLaunch; } set { audioClipLaunch = value; } }

	/// <summary>
	/// A joker reports the joker colour type, which every funnel accepts.
	/// </summary>
	public int ColourType { get { return isJoker ? PotionaryGame.kJokerColourType : colourType; } }

	/// <summary>
	/// The colour the ball carries under a joker's; what a rollback gives back.
	/// </summary>
	public int OwnColourType { get { return colourType; } }

	public int LaunchCount { get { return launchCount; } }

	/// <summary>
	/// The funnel whose entrance the ball passed last; null until it enters one.
	/// </summary>
	public Funnel Funnel { get { return funnel; } }

	public bool IsJoker()
	{
		return isJoker;
	}

	public void SetAsJoker(bool setTo)
	{
		isJoker = setTo;
		StateMachine.SetNextState(isJoker ? StateID.kBallStateJokerReady : StateID.kBallStateDefaultReady);
	}

	public void SetColourType(int type)
	{
		colourType = type;
		UpdateColor();
	}

	public void UpdateColor()
	{
		SprRenderer.color = isJoker ? Color.white : PotionaryGame.GetColourForType(colourType);
	}

	/// <summary>
	/// Shows or hides the ball; a hidden ball takes no part in the game.
	/// </summary>
	public void Set(bool on)
	{
		gameObject.SetActive(on);
	}

	/// <summary>
	/// Clears the shot: no funnel, no history, not a joker, at rest and ready to launch again.
	/// </summary>
	public void Reset()
	{
		funnel = null;
		isJoker = false;
		history.Clear();
		history.Init();
		RigidBody.velocity = Vector2.zero;
		RigidBody.angularVelocity = 0f;
		StateMachine.SetNextState(StateID.kBallStateDefaultReady);
	}

	public void Launch(Vector2 velocity)
	{
		launchCount++;
		history.LastColourType = ColourType;
		StateMachine.ChangeState(isJoker ? StateID.kBallStateJokerLaunched : StateID.kBallStateDefaultLaunched);
		RigidBody.velocity = velocity;
		if (audioClipLaunch != null)
		{
			Messenger.SendEvent(Events.kPlayAudioRequest, new EventData(audioClipLaunch));
		}
	}

	/// <summary>
	/// A hit: the shot is recorded as a success and the ball goes back to the launcher.
	/// </summary>
	public void Digest()
	{
		history.IncrementEvent(Constants.BallRecordEvents.kSuccess);
		Messenger.SendEvent(Events.kFunnelHitSuccess, new EventData(history));
		Finish(true);
	}

	/// <summary>
	/// A miss: the ball's colour is reported back so the queue can take it again.
	/// </summary>
	public void Explode(bool returnToLauncher)
	{
		history.LastColourType = ColourType;
		Messenger.SendEvent(Events.kFunnelHitFail, new EventData(history));
		Finish(returnToLauncher);
	}

	void Finish(bool returnToLauncher)
	{
		RigidBody.velocity = Vector2.zero;
		StateMachine.ChangeState(StateID.kBallStateIdle);
		if (returnToLauncher && Launcher != null)
		{
			Launcher.ReturnBall(this);
		}
	}

	bool InFlight
	{
		get
		{
			return StateMachine.IsInState(StateID.kBallStateDefaultLaunched) || StateMachine.IsInState(StateID.kBallStateJokerLaunched);
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (!InFlight)
		{
			return;
		}

		if (other.GetComponent<FunnelEntrance>() != null)
		{
			funnel = AttachmentOf(other) as Funnel;
			history.IncrementEvent(Constants.BallRecordEvents.kEnteredFunnel);
			if (funnel != null)
			{
				Messenger.SendEvent(Events.kFunnelEntranceEntered, new EventData(funnel.Index));
			}
			return;
		}

		Blocker blocker = AttachmentOf(other) as Blocker;
		if (blocker != null)
		{
			// A blocker whose walls are triggers has opened for this ball.
			history.IncrementEvent(Constants.BallRecordEvents.kPassedThroughBlocker);
			Messenger.SendEvent(Events.kPassedThroughBlocker, new EventData(blocker.Index));
			return;
		}

		TestScreenCage(other);
	}

	void OnTriggerExit2D(Collider2D other)
	{
		if (InFlight && other.GetComponent<FunnelEntrance>() != null)
		{
			Funnel left = AttachmentOf(other) as Funnel;
			if (left != null)
			{
				Messenger.SendEvent(Events.kFunnelEntranceLeft, new EventData(left.Index));
			}
		}
	}

	void OnCollisionEnter2D(Collision2D collision)
	{
		if (!InFlight)
		{
			return;
		}

		Attachable attachment = AttachmentOf(collision.collider);
		if (attachment is Blocker)
		{
			history.IncrementEvent(Constants.BallRecordEvents.kHitBlocker);
		}
		else if (attachment is Funnel)
		{
			history.IncrementEvent(Constants.BallRecordEvents.kHitFunnelWall);
		}
		else
		{
			TestScreenCage(collision.collider);
		}
	}

	/// <summary>
	/// The funnel or blocker that a collider belongs to: through the pooled physics that serves
	/// it, or as its parent.
	/// </summary>
	static Attachable AttachmentOf(Collider2D collider)
	{
		AttachmentPhysics physics = collider.GetComponentInParent<AttachmentPhysics>();
		return physics != null ? physics.Attachment : collider.GetComponentInParent<Attachable>();
	}

	/// <summary>
	/// Reaching a wall of the screen cage means the ball left the screen: a miss.
	/// </summary>
	void TestScreenCage(Collider2D other)
	{
		ScreenCage cage = other.GetComponent<ScreenCage>();
		if (cage != null && cage.GetWallID(other) != ScreenCage.Walls.kFail)
		{
			Explode(true);
		}
	}
}
