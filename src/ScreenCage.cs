/*
 * Builds four BoxCollider2D walls around the edges of its RectTransform, after that transform is
 * sized to the screen. Set runs once per object: it adds colliders until there are four, then
 * sizes and places one on each side just outside the rect. The cage is switched on at
 * kBallLaunched and off on retry, win, load, start and ball retrieval.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScreenCage : MonoBehaviour
	, IEventListener
{
	/// <summary>
	/// Set copies this to every wall collider, which makes them triggers instead of solid bounds.
	/// </summary>
	public bool  isTrigger;
	
	/// <summary>
	/// Wall values index the collider array; kWallsCOUNT gives its length, and kFail marks a
	/// collider that is not a wall.
	/// </summary>
	public enum Walls
	{
		kFail = -1,
		kLeft,
		kRight,
		kTop,
		kBottom,
		kWallsCOUNT
    }

	private bool inited;
	private BoxCollider2D [] walls;
	/// <summary>
	/// Wall thickness in local units; 0.1 gives each side a strip 0.1 wide.
	/// </summary>
	public float colliderBadThickness = 0.1f;
	/// <summary>
	/// Added to each wall's length and to its distance from the centre, so the walls overlap at the
	/// corners and sit just past the edges.
	/// </summary>
	public float extraOffset = 0.1f;

	/// <summary>
	/// Valid only after Set has built the array; kFail (-1) has no slot.
	/// </summary>
	public BoxCollider2D GetWall(Walls wallID)
	{
		return walls[(int)wallID];
	}

	/// <summary>
	/// Compares the collider with each of the four walls in turn and returns kFail when none
	/// matches.
	/// </summary>
	public Walls GetWallID(Collider2D wall)
	{
		for(int i = (int)Walls.kLeft; i < Helper.ToInt(Walls.kWallsCOUNT); ++i)
		{
			if(walls[i] == wall)
			{
				return (Walls)i;
			}
		}
		return Walls.kFail;
    }

    /// <summary>
    /// inited makes repeat calls do nothing until OnDestroy clears it.
    /// </summary>
    public void Set()
	{
        if (inited)
            return;

        // Screen sizing must come first, because sizeDelta below sets the wall dimensions.
        GetComponent<SetRectTransformToScreenSize>().Set();

        BoxCollider2D[] colliders = null;
		RectTransform parentRect = GetComponent<RectTransform>();
		if(parentRect == null)
		{
			parentRect = gameObject.AddComponent<RectTransform>();
		}
		// Adds BoxCollider2D components until their count reaches the number of walls; walls are
		// then assigned in GetComponents order.
		while((colliders = GetComponents<BoxCollider2D>()).Length < Helper.ToInt(Walls.kWallsCOUNT))
        {
			gameObject.AddComponent<BoxCollider2D>();
		}

		walls = new BoxCollider2D[Helper.ToInt(Walls.kWallsCOUNT)];

		Vector2[] dimensions = new Vector2[Helper.ToInt(Walls.kWallsCOUNT)];
		Vector2[] offsets = new Vector2[Helper.ToInt(Walls.kWallsCOUNT)];
		// Side walls span the rect's height and the top and bottom walls its width, each plus
		// extraOffset; for example, a 1080x1920 rect gives side walls of 0.1 by 1920.1.
		dimensions[Helper.ToInt(Walls.kLeft)].x = colliderBadThickness;
		dimensions[Helper.ToInt(Walls.kLeft)].y = (parentRect.sizeDelta.y * 1.0f) + extraOffset;
		dimensions[Helper.ToInt(Walls.kRight)].x = colliderBadThickness;
        dimensions[Helper.ToInt(Walls.kRight)].y = (parentRect.sizeDelta.y * 1.0f) + extraOffset;
        dimensions[Helper.ToInt(Walls.kTop)].x = (parentRect.sizeDelta.x * 1.0f) + extraOffset;
		dimensions[Helper.ToInt(Walls.kTop)].y = colliderBadThickness;
		dimensions[Helper.ToInt(Walls.kBottom)].x = (parentRect.sizeDelta.x * 1.0f) + extraOffset;
        dimensions[Helper.ToInt(Walls.kBottom)].y = colliderBadThickness;

		// Each wall's centre sits half the rect size plus extraOffset from the middle; for
		// example, the right wall of a 1080-wide rect is at x = 540.1.
		offsets[Helper.ToInt(Walls.kLeft)].x = -parentRect.sizeDelta.x * 0.5f - extraOffset;
		offsets[Helper.ToInt(Walls.kLeft)].y = 0;
		offsets[Helper.ToInt(Walls.kRight)].x = parentRect.sizeDelta.x * 0.5f + extraOffset;
		offsets[Helper.ToInt(Walls.kRight)].y = 0;
		offsets[Helper.ToInt(Walls.kTop)].x = 0;
		offsets[Helper.ToInt(Walls.kTop)].y = parentRect.sizeDelta.y * 0.5f + extraOffset;
		offsets[Helper.ToInt(Walls.kBottom)].x = 0;
		offsets[Helper.ToInt(Walls.kBottom)].y = -parentRect.sizeDelta.y * 0.5f - extraOffset;

		for (int i = 0; i < colliders.Length; i++)
		{
			colliders[i].size = dimensions[i];
			colliders[i].offset = offsets[i];
			colliders[i].isTrigger = isTrigger;
			walls[i] = colliders[i];
        }

        // These events are subscribed once, together with the build; OnDestroy removes them all
        // with a single call.
        Messenger.AddListener(this, Events.kBallLaunched);
        Messenger.AddListener(this, Events.kGameRetry);
        Messenger.AddListener(this, Events.kGameReset);
        Messenger.AddListener(this, Events.kAppLoaded);
        Messenger.AddListener(this, Events.kGameStart);
        Messenger.AddListener(this, Events.kBallRetrieved);
        Messenger.AddListener(this, Events.kGameWin);
        inited = true;
	}

	private void Start()
	{
		Set();
	}

	private void Update()
	{
	}

	private void OnDestroy()
	{
        inited = false;
        Messenger.RemoveListener(this);
	}

	/// <summary>
	/// Toggles this component and every Collider2D on the object, not only the four walls.
	/// </summary>
	private void SetActive(bool on)
	{
        enabled = on;
		
        Collider2D[] colliders = GetComponents<Collider2D>();
        for (int i = 0; i < colliders.Length; i++)
        {
            colliders[i].enabled = on;
        }
    }

    #region IEventListener implementations
    /// <summary>
    /// The walls are live from a launch until the ball is retrieved; kGameReset leaves their state
    /// unchanged.
    /// </summary>
    public void OnIncomingEvent(Events eventID, EventData data)
    {
        switch(eventID)
        {
            case Events.kBallLaunched:
                SetActive(true); break;
            case Events.kGameRetry:
                SetActive(false); break;
            case Events.kGameReset:
                break;
            case Events.kGameWin:
                SetActive(false); break;
            case Events.kAppLoaded:
                SetActive(false); break;
            case Events.kGameStart:
                SetActive(false); break;
            case Events.kBallRetrieved:
                SetActive(false); break;
            default:
                break;
        }
    }
    #endregion
}
