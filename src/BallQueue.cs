/*
 * Holds the upcoming ball colours as a list of ints. The list is filled from the game's
 * launchable-ball list, shuffled outside demo mode, and GetBall drains it from the front. A value
 * of -1 marks a placeholder slot, which Enqueue fills first. After changes, RefreshSprites returns
 * all pooled sprites and draws up to maxItemsToDisplay tinted sprites, each tweening one step into
 * place. A kFunnelHitFail event puts a failed ball's colour back, and CareTaker snapshots can save
 * and restore the list.
 */
using Constants;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using MementoPattern;

public class BallQueue 
	: MonoBehaviour
	, IOriginator
	, IEventListener
{
    /// <summary>
    /// Source of the display sprites; Start sets its prefab path and preload count.
    /// </summary>
    [SerializeField]
    private SpritePool           sprPool;
   
	/// <summary>
	/// Limit on drawn sprites; entries past it stay in the queue but are not shown.
	/// </summary>
	[SerializeField]
	private int maxItemsToDisplay;
	private Sprite ballSprite;

    [SerializeField]
    private PotionaryGame   gamePanel;


	//sprite queue display
	[SerializeField]
	private float distanceBetweenUnits = -0.6f;
	[SerializeField]
	private Vector2 queueBallScale = Vector3.one / 10;

	private List<IPoolable<SpriteRenderer>> queueSprites = new List<IPoolable<SpriteRenderer>>();
	/// <summary>
	/// Colour types in launch order; index 0 is dequeued next.
	/// </summary>
	private List<int> ballQueue = new List<int>();

	public string poolSpritePrefabPath = "Prefabs/Tween Sprite";

    public int BallQueueSize
    {
        get
        {
            if (ballQueue == null)
            {
                return 0;
            }
            return ballQueue.Count;
        }
    }

	#region Private
	private void Start()
	{
        if (sprPool != null)
        {
            sprPool.SetPrefabPath(poolSpritePrefabPath);
            sprPool.PreLoadedObjectCount = maxItemsToDisplay;
        }

        // OnIncomingEvent acts only on kFunnelHitFail; the other two events are received and
        // ignored.
        Messenger.AddListener(this, Events.kGameReset);
        Messenger.AddListener(this, Events.kAppLoaded);
        Messenger.AddListener(this, Events.kFunnelHitFail);
	}

	private void OnDestroy()
	{
        CareTaker.DeRegisterOriginator(this);

        Messenger.RemoveListener(this, Events.kGameReset);
        Messenger.RemoveListener(this, Events.kAppLoaded);
        Messenger.RemoveListener(this, Events.kFunnelHitFail);
       
    }

    /// <summary>
    /// Rebuilds the colour list for the level and registers for mementos; BallLauncher calls this
    /// when a joker ball returns.
    /// </summary>
    public void Reset()
    {
        RefreshEligibleColourTypes();
        CareTaker.RegisterOriginator(this);
    }

    /// <summary>
    /// Appends count placeholder entries through Enqueue, then redraws.
    /// </summary>
    public void Add(int count, int currentBallType)
	{
		for (; count > 0; count--)
		{
			Enqueue(-1);
		}
		RefreshSprites();
	}

	public void Clear()
	{
        for (int i = 0; i < ballQueue.Count; i++)
        {
            Dequeue();
        }
        ballQueue.Clear();
		RefreshSprites();
		queueSprites.Clear();
	}

	public void SetVisible(bool vis)
	{
		foreach (IPoolable<SpriteRenderer> sr in queueSprites)
		{
			sr.Item.enabled = vis;
        }
    }

	public void SetSprite(Sprite spriteRef)
	{
        ballSprite = spriteRef;
		for(int j = 0; j < queueSprites.Count; ++j)
		{
            queueSprites[j].Item.sprite = spriteRef;
            queueSprites[j].Item.transform.localScale = queueBallScale;
        }
    }

	/// <summary>
	/// A new type takes the place of the first -1 placeholder, and a new placeholder is appended;
	/// with no placeholder, the type is appended. For example, [2, -1] with 5 becomes [2, 5, -1].
	/// </summary>
	private void Enqueue(int type)
	{
        for (int i = 0; i < ballQueue.Count; i++)
        {
            if (ballQueue[i] == -1)
            {
                ballQueue[i] = type;
                ballQueue.Add(-1);
                return;
            }
        }
		ballQueue.Add(type);
    }

	/// <summary>
	/// Removes and returns the front type, then redraws; an empty queue gives kFail as an int.
	/// </summary>
	private int Dequeue()
	{
		int type = Helper.ToInt(ColourTypes.kFail);
        if (ballQueue != null && ballQueue.Count > 0)
        {
            type = ballQueue[0];
            ballQueue.RemoveAt(0);
            RefreshSprites();
        }

		return type;
	}

	/// <summary>
	/// Returns -1 when the index is past the end or the queue is empty.
	/// </summary>
	public int Peek(int index)
	{
		if (ballQueue.Count > 0 && index < ballQueue.Count)
		{
			return ballQueue[index];
		}
		return -1;
    }

	/// <summary>
	/// Puts a recycled colour back through Enqueue, so it fills a placeholder if one exists and
	/// otherwise goes to the back.
	/// </summary>
	private void ReturnBall(int recycledType)
	{
		Enqueue(recycledType);
		RefreshSprites();
	}

	/// <summary>
	/// Returns every drawn sprite to the pool, then draws one per entry up to maxItemsToDisplay.
	/// Each sprite starts one step back and tweens into its slot, so the row appears to advance.
	/// </summary>
	public void RefreshSprites()
	{
		for (int i = 0; i < queueSprites.Count; i++)
		{
			sprPool.ReturnItem(queueSprites[i].Item);
		}
		queueSprites.Clear();

		for (int i = 0; i < ballQueue.Count; i++)
		{
			if (i >= queueSprites.Count)
			{
				if (i < maxItemsToDisplay)
				{
					Vector2 pos = Vector3.zero;
					pos.y -= distanceBetweenUnits * (i + 1);
					PushQueueSprite(ballQueue[i], pos);
				}
			}
			else
			{
				if (i < maxItemsToDisplay)
				{
					Vector2 pos = Vector3.zero;
					pos.y -= distanceBetweenUnits * (i + 1);
                    HotTweener tween = queueSprites[i].Item.GetComponent<HotTweener>();
                    tween.OriginalPosition = pos - (Vector2.up * distanceBetweenUnits);
                    tween.TargetPosition = pos;
                    tween.StartTween(true);
                }
            }
		}
    }

    /// <summary>
    /// Takes a pooled sprite under this transform and tints it with the type's colour at 0.8 alpha.
    /// It then tweens the sprite from one step back into pos: with a step of -0.6, a pos.y of 1.2
    /// starts at 1.8.
    /// </summary>
    private void PushQueueSprite(int color, Vector2 pos)
	{
		IPoolable<SpriteRenderer> pooledSpr = sprPool.GetItem(transform, pos, Vector3.one);
		pooledSpr.Item.sprite = ballSprite;
        pooledSpr.Item.transform.localScale = queueBallScale;
        Color tempColor = PotionaryGame.GetColourForType(color);
		tempColor.a = 0.8f;
		pooledSpr.Item.color = tempColor;
        pooledSpr.Item.enabled = true;

        HotTweener tween = pooledSpr.Item.GetComponent<HotTweener>();
        tween.OriginalPosition = pos - (Vector2.up * distanceBetweenUnits);
        tween.TargetPosition = pos;
        tween.StartTween(true);

        queueSprites.Add(pooledSpr);
	}

	private int PopQueueSprite()
	{
		if (queueSprites.Count > 0)
		{
			IPoolable<SpriteRenderer> pooledSpr = queueSprites[0];
			if (pooledSpr != null)
			{
				sprPool.ReturnItem(pooledSpr.Item);
				queueSprites.RemoveAt(0);
				return -1;
			}
		}
		return -1;
	}

	public int GetBall()
	{
		return Dequeue();
    }

	/// <summary>
	/// Gives the launch direction from the queue's position scaled by the step size; for example,
	/// (0, 1) with -0.6 gives (0, 0.6).
	/// </summary>
	public Vector2 GetQueueTopPosition()
	{
		Vector3 direction = gamePanel.CoreFactory.CalculateLaunchDirection(transform.position);
		return direction * -distanceBetweenUnits;
	}

	public Vector2 GetQueueTopScale()
	{
		return queueBallScale;
	}

	public void SwitchColours()
	{
		RefreshEligibleColourTypes();
    }
    #endregion

    #region Private

    /// <summary>
    /// Clears the queue and display, enqueues every launchable ball for the level, shuffled unless
    /// in demo mode, and redraws.
    /// </summary>
    private void RefreshEligibleColourTypes()
    {
        Clear();

        List<int> ballsThisLevel = gamePanel.GetCompleteLaunchableBallList();
        if (ballsThisLevel.Count > 0)
        {
            if (!PotionaryGame.Get.DemoMode)
            {
                Helper.Shuffle(ballsThisLevel);
            }
        }

        for (int i=0; i< ballsThisLevel.Count; i++)
        {
            Enqueue(ballsThisLevel[i]);
        }

        RefreshSprites();
    }

    #endregion

    /// <summary>
    /// Returns the failed ball's last colour to the queue.
    /// </summary>
    private void OnFunnelHitFail(EventData data)
    {
        BallHistory eventData = data.GetData<BallHistory>();

        ReturnBall(eventData.LastColourType);
    }

    public void OnIncomingEvent(Events eventID, EventData data)
    {
        switch(eventID)
        {
            case Events.kFunnelHitFail:
                OnFunnelHitFail(data);
                break;
            default:
                break;
        }
    }

    #region IOriginator implementation

    public void OriginatorUpdate() { }

    /// <summary>
    /// Copies the list, so later queue changes do not alter the snapshot.
    /// </summary>
    public Memento RecordMemento()
    {
        BallQueueMemento memento = new BallQueueMemento();
        {
            memento.ballQueue = new List<int>(ballQueue);
        }
        return memento;
    }

    /// <summary>
    /// Ignores mementos of any other type and copies the stored list back in.
    /// </summary>
    public void RevertToMemento(Memento restoreTo)
    {
        if(restoreTo.MyType != (int)MementoType.kBallQueue)
        {
            return;
        }
        BallQueueMemento m = (BallQueueMemento)restoreTo;
        {
            ballQueue = new List<int>(m.ballQueue);
        }
    }
    #endregion

    public class BallQueueMemento : Memento
    {
        public List<int> ballQueue;
        public BallQueueMemento() : base((int)MementoType.kBallQueue) {}
    }
}
