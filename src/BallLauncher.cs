/*
 * Manages the balls held by this launcher. Balls waiting to launch sit in an inactive list and
 * balls in flight in an active list: launching moves a ball from the first to the second, and
 * returning moves it back. A reset ball takes its colour from the BallQueue, or from the game when
 * no queue is set. Each reset or return starts the LaunchDelay coroutine, which allows launching
 * again after launchDelay seconds and announces the next ball. The remaining-ball count is
 * ballPoolSize plus powerUpExtraBallCount, and it drives the lives text. Reset fills the waiting
 * list from child Ball components and registers with CareTaker for snapshots.
 */
using Constants;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using MementoPattern;


public class BallLauncher 
	: MonoBehaviour
	, IOriginator
{
    /// <summary>
    /// Lower limit applied by the BallSize setter; for example, setting 0.01 stores 0.05.
    /// </summary>
    private const float ballMinSize = 0.05f;

    /// <summary>
    /// Overlay shown while the joker or rollback toggle is on; its sprite is swapped to the
    /// matching power-up sprite.
    /// </summary>
    [SerializeField]
    private BallGhost BallGhost;

    [SerializeField]
	private string launcherInTransitionID = "Launcher Transition IN";
	[SerializeField]
	private string launcherOutTransitionID = "Launcher Transition OUT";
	[SerializeField]
	private float launchSpeed;
	[SerializeField]
	private BallQueue ballQueue;
	[SerializeField]
	private Text livesText;
    [SerializeField]
    private TextMesh livesTextMesh;
    [SerializeField]
    private PotionaryGame game;
	/// <summary>
	/// Balls granted on top of the level's remaining target count when the pool is sized; Init
	/// overwrites it.
	/// </summary>
	[SerializeField]
	private int initialExtraBallCount;
	/// <summary>
	/// Extra balls from power-ups; BallPoolSize and IsPoolEmpty add it to ballPoolSize, and Init
	/// sets it to zero.
	/// </summary>
	[SerializeField]
	private int powerUpExtraBallCount;
    /// <summary>
    /// Subtracted from launchDelay to give LaunchQueueTweenDuration; with the defaults this is 0.5
    /// - 0.1 = 0.4 seconds.
    /// </summary>
    [SerializeField]
    private float queueTweenLaunchSpeedDifference = 0.1f;
    /// <summary>
    /// Seconds that LaunchDelay waits before launching is allowed again.
    /// </summary>
    [SerializeField]
    private float launchDelay = .5f;

    /// <summary>
    /// Pool size read straight after the Reset inside Init; it is stored in mementos.
    /// </summary>
    private int initialBallPoolSize;
	/// <summary>
	/// Balls left to launch, set by InitPoolSize and reduced by one on each launch.
	/// </summary>
	private int ballPoolSize;
	/// <summary>
	/// Balls in flight; LaunchBall adds a ball here and ReturnBall removes it.
	/// </summary>
	private List<Ball> activeballs = new List<Ball>();
	/// <summary>
	/// Balls waiting to launch; index 0 is the next ball, the one that LaunchBall, LaunchDelay and
	/// both toggles act on.
	/// </summary>
	private List<Ball> inActiveballs = new List<Ball>();
	private bool isLaunchAllowed;
	/// <summary>
	/// Joker request made while launching was blocked; LaunchDelay applies it to the next ball and
	/// then clears it.
	/// </summary>
	private bool setNextBallAsJoker;
    /// <summary>
    /// Last value passed to ToggleRollbackBall.
    /// </summary>
    private bool isRollbackToggle;
	/// <summary>
	/// True from Reset until the first successful launch; LaunchBall uses it to lower the
	/// interstitial counter once per round.
	/// </summary>
	private bool isFirstLaunch = true;
    /// <summary>
    /// Product sprite stored by SelectBall; ResetBall and the toggles use it to give the ball back
    /// its normal look.
    /// </summary>
    private Sprite tempCurrentBallsprite;

    [SerializeField]
    private float ballSize = 0.2f;

	void Start()
	{
	}

	void OnDestroy()
	{
		// Matches the registration made in Reset, so CareTaker stops snapshotting a destroyed
		// launcher.
		CareTaker.DeRegisterOriginator(this);
	}

    #region Accessors

    public Text LivesText { set { livesText = value; } }
    public TextMesh LivesTextMesh { set { livesTextMesh = value; } }

    /// <summary>
    /// Finds the game lazily: the serialized reference first, then PotionaryGame.Get, then a scene
    /// search; the result is cached in game.
    /// </summary>
    public PotionaryGame Game
    {
        get
        {
            if (game == null)
            {
                game = PotionaryGame.Get;
                if (game == null) // In some cases..
                {
                    game = FindObjectOfType<PotionaryGame>();
                }
            }
            return game;
        }
    }

	public int InitialExtraBallCount { get { return initialExtraBallCount; } }
	public int PowerUpExtraBallCount 
	{ 
		get {return powerUpExtraBallCount;} 
	}
	/// <summary>
	/// Adds power-up balls, then treats the current ball as retrieved. It resets that ball with a
	/// new queue colour and, if the object is active, restarts the launch delay, then redraws the
	/// queue sprites and the lives text.
	/// </summary>
	public void AddPowerUpExtraBall(int count) 
    {
        powerUpExtraBallCount += count;
        Messenger.SendEvent(Events.kBallRetrieved, null);
        ResetBall(Ball);
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(LaunchDelay());
        }
        ballQueue.RefreshSprites();
        UpdatePoolSizeText();
    }
	public bool IsFirstLaunch { get { return isFirstLaunch; } }
	/// <summary>
	/// For example, ballPoolSize 3 with powerUpExtraBallCount 2 gives 5.
	/// </summary>
	public int BallPoolSize { get { return (ballPoolSize + powerUpExtraBallCount); } }
	public bool IsPoolEmpty { get { return (ballPoolSize + powerUpExtraBallCount) <= 0; } }
	/// <summary>
	/// Calls GetFirstAvailableBall twice; returns 0 when there is no ball.
	/// </summary>
	public int LaunchCount { get { return GetFirstAvailableBall() != null ? GetFirstAvailableBall().LaunchCount : 0; } }
	/// <summary>
	/// Reading needs both the flag and a non-empty pool; LaunchDelay writes the flag through the
	/// setter.
	/// </summary>
	private bool IsLaunchAllowed 
	{ 
		get	{ return isLaunchAllowed && !IsPoolEmpty; } 
		set
		{
			isLaunchAllowed = value;
			if (isLaunchAllowed)
			{
            }
		}
	}

	/// <summary>
	/// The getter reads the current scale of the first active ball, or else the first inactive one,
	/// so it reflects outside changes. The setter clamps the value to ballMinSize and rescales
	/// every pooled ball, with a z scale of 0.
	/// </summary>
	public float BallSize
	{
		get
		{
			if(activeballs.Count > 0){ballSize = activeballs[0].transform.localScale.x;}
			else if (inActiveballs.Count > 0){ballSize = inActiveballs[0].transform.localScale.x;}
			return ballSize;
		}
		set 
		{
            ballSize = value > ballMinSize ? value : ballMinSize;
            for (int i = 0; i < activeballs.Count; i++)
			{
                activeballs[i].transform.localScale = new Vector3(ballSize, ballSize, 0);
			}
			for (int i = 0; i < inActiveballs.Count; i++)
			{
                inActiveballs[i].transform.localScale = new Vector3(ballSize, ballSize, 0);
            }
		}
	}

	public float LaunchQueueTweenDuration { get { return launchDelay - queueTweenLaunchSpeedDifference; } }

	public Vector2 StartPosition { get { return transform.localPosition; } }

    #endregion

    #region Public Methods

    /// <summary>
    /// While launching is allowed, the next waiting ball becomes a joker at once, and with no
    /// waiting ball nothing happens. Otherwise the request is kept in setNextBallAsJoker for
    /// LaunchDelay.
    /// </summary>
    public void SetNextBallAsJoker(bool setTo)
    {
        if (IsLaunchAllowed)
        {
            if (inActiveballs.Count > 0)
            {
                Ball ball = inActiveballs[0];
				ball.SetAsJoker(setTo);
            }
        }
        else
        {
            setNextBallAsJoker = setTo;
        }
    }

    /// <summary>
    /// Acts only while launching is allowed and a ball is waiting. Turning it on shows the clock
    /// sprite in white on both the ghost and the next ball. Turning it off restores the stored
    /// product sprite, lets the ball recolour itself and hides the ghost.
    /// </summary>
    public void ToggleRollbackBall(bool value)
    {
        if (IsLaunchAllowed)
        {
            if (inActiveballs.Count > 0)
            {
                Ball ball = inActiveballs[0];

                this.isRollbackToggle = value;

                this.BallGhost.MySpriteRenderer.sprite = this.BallGhost.ClockBallSprite;

                if (value == true)
                {
                    this.BallGhost.Activate();
                    ball.SprRenderer.sprite = this.BallGhost.ClockBallSprite;
                    ball.SprRenderer.color = Color.white;

                }
                else
                {
                    if (tempCurrentBallsprite != null)
                    {
                        ball.SprRenderer.sprite = tempCurrentBallsprite;
                    }
                    ball.UpdateColor();
                    this.BallGhost.Deactivate();
                }
            }
        }
    }

    /// <summary>
    /// Works like ToggleRollbackBall but uses the joker sprite, and it also sets the ball's joker
    /// state.
    /// </summary>
    public void ToggleJokerBall(bool value)
    {
        if (IsLaunchAllowed)
        {
            if (inActiveballs.Count > 0)
            {
                Ball ball = inActiveballs[0];
                ball.SetAsJoker(value);

                this.BallGhost.MySpriteRenderer.sprite = this.BallGhost.JokerBallSprite;

                if (value == true)
                {
                    this.BallGhost.Activate();
                    ball.SprRenderer.sprite = this.BallGhost.JokerBallSprite;
                    ball.SprRenderer.color = Color.white;

                }
                else
                {
                    if (tempCurrentBallsprite != null)
                    {
                        ball.SprRenderer.sprite = tempCurrentBallsprite;
                    }
                    ball.UpdateColor();
                    this.BallGhost.Deactivate();
                }
            }
        }
    }

    /// <summary>
    /// Returns the first ball in flight, else the first waiting ball, and null when both lists are
    /// empty.
    /// </summary>
    public Ball GetFirstAvailableBall()
	{
		if(activeballs.Count > 0)
		{
			return Helper.GetFirstMember<Ball>(activeballs);
		}
		else if (inActiveballs.Count > 0)
		{
			return Helper.GetFirstMember<Ball>(inActiveballs);
		}
		return null;
	}

	/// <summary>
	/// Uses the same order as GetFirstAvailableBall but falls back to any child Ball, inactive ones
	/// included, so it can return a ball before Reset has filled the lists.
	/// </summary>
	public Ball Ball
	{
		get
		{
			if (activeballs.Count > 0)
			{
				return Helper.GetFirstMember<Ball>(activeballs);
			}
			else if (inActiveballs.Count > 0)
			{
				return Helper.GetFirstMember<Ball>(inActiveballs);
			}
			return GetComponentInChildren<Ball>(true);
		}
	}

    /// <summary>
    /// A launch needs the flag set by LaunchDelay, a waiting ball and a non-empty pool. The first
    /// waiting ball moves to the active list, and the pool shrinks by one.
    /// </summary>
    public void LaunchBall()
	{
		if (!isLaunchAllowed)
		{
			return;
		}
		
		Ball newBall = null;

		if (inActiveballs.Count > 0 && !IsPoolEmpty)
		{
            Messenger.SendEvent(Events.kAboutToLaunch, new EventData(IsFirstLaunch));
            // On the first launch after Reset, the saved interstitial counter drops by one, with a
            // floor of 0, and is saved again. When nothing is saved, the configured maximum is the
            // starting value: a maximum of 6 saves 5.
            if (IsFirstLaunch)
            {
                int interstitialAdvertCount = JsonDataBase.GetInstance().ColorfillPreference.InterstitialAdvertCountMax;
                if (Storage.Exist(StorageKeys.kInterstitialAdvertCount))
                {
                    interstitialAdvertCount = (int)Storage.Load(StorageKeys.kInterstitialAdvertCount);
                }
                interstitialAdvertCount--;
                if (interstitialAdvertCount < 0)
                {
                    interstitialAdvertCount = 0;
                }
                Storage.Save(StorageKeys.kInterstitialAdvertCount, interstitialAdvertCount);
            }

            newBall = inActiveballs[0];
			inActiveballs.RemoveAt(0);
			activeballs.Add(newBall);

			ballPoolSize--;
			Vector2 direction = Game.CoreFactory.CalculateLaunchDirection(transform.position);
			// launchSpeed is scaled by the high-spec step divided by the current fixed step; for
			// example, 0.01 over 0.02 halves the velocity passed to Launch.
			direction *= launchSpeed * (PotionaryGame.Get.HighSpecFixedTimeStep / Time.fixedDeltaTime);
			newBall.Launch(direction);
			GamePlayStatistics.GetInstance().ChallengeModeLifetime.BallLaunched++;
			Messenger.SendEvent(Events.kBallLaunched, new EventData(newBall.ColourType));
			isFirstLaunch = false;
        }
    }

    /// <summary>
    /// An index out of range loads a fallback sprite from Resources and returns false. A missing
    /// product or sprite path returns false with no change. A valid product sets the ball's launch
    /// sound and sprite, caches the sprite and passes it to the queue display.
    /// </summary>
    public bool SelectBall(int ballIndex)
    {
        if (ballIndex < 0 || ballIndex >= PotionaryGame.Get.ProductAssets.Count)
        {
            Ball.SprRenderer.sprite = Tools.AssetLoader.GetResource<Sprite>("Images/ball_00");
            Debug.LogError("BallError, sprite: " + Ball.SprRenderer.sprite);
            return false;
        }

        ProductScriptableObject productScriptableObject = PotionaryGame.Get.ProductAssets[ballIndex];
        if (productScriptableObject == null || productScriptableObject.spritePath == null)
        {
            return false;
        }
        Ball.AudioClipLaunch = productScriptableObject.sound;
        Ball.SprRenderer.sprite = productScriptableObject.sprite;
        tempCurrentBallsprite = Ball.SprRenderer.sprite;
        ballQueue.SetSprite(productScriptableObject.sprite);
        return true;
    }

    /// <summary>
    /// Passing false sends every pooled ball to the idle state. Queue visibility follows the
    /// argument in both cases.
    /// </summary>
    public void SetIdle(bool active)
    {
        if (!active)
        {
            for (int i = 0; i < activeballs.Count; i++)
            {
				activeballs[i].StateMachine.SetNextState(States.StateID.kBallStateIdle, false);
            }
            for (int i = 0; i < inActiveballs.Count; i++)
            {
				inActiveballs[i].StateMachine.SetNextState(States.StateID.kBallStateIdle, false);
            }
        }
		if (ballQueue != null)
		{
			ballQueue.SetVisible(active);
        }
	}

    /// <summary>
    /// Recolours inactive balls with colours taken from the rebuilt queue, as ResetBall does.
    /// </summary>
    public void SwitchColour()
    {
        // Each GetNewBall call dequeues one colour, so the queue shrinks by the number of waiting
        // balls.
        for (int i = 0; i < inActiveballs.Count; i++)
        {
            inActiveballs[i].SetColourType(GetNewBall());
        }
    }
	#endregion

    #region Private Methods

	/// <summary>
	/// Demo mode uses a fixed 10. Otherwise the pool covers the remaining targets plus the initial
	/// and power-up extras: for example, 12 + 3 + 0 = 15.
	/// </summary>
	private void InitPoolSize()
	{
        if (PotionaryGame.Get.DemoMode)
        {
            ballPoolSize = 10;
        }
        else
        {
            ballPoolSize = Game.RemainingTargetCount + InitialExtraBallCount + powerUpExtraBallCount;
        }
		UpdatePoolSizeText();
	}

    /// <summary>
    /// Takes the next colour from the queue, which removes it there, or asks the game when no queue
    /// is assigned.
    /// </summary>
    int GetNewBall()
    {
        int ballType = Helper.ToInt(ColourTypes.kFail);
        if (ballQueue != null)
        {
            ballType = ballQueue.GetBall();
        }
        else
        {
            ballType = Game.GetBallType();
        }
        return ballType;
    }

    /// <summary>
    /// Restores the product sprite and clears the ball's state. After game over the ball is
    /// switched off and gets no new colour. Otherwise it is switched on, takes the next queue
    /// colour, is moved toward the queue, and is then set to the launcher origin at launch scale.
    /// </summary>
    void ResetBall(Ball toReset)
    {
        if (toReset == null)
        {
            return;
        }

        toReset.SprRenderer.sprite = tempCurrentBallsprite;


        toReset.Reset();

        if (Game.IsGameOver)
        {
            toReset.Set(false);
            return;
        }

        toReset.Set(true);
        int ballType = GetNewBall();
        toReset.SetColourType(ballType);
        toReset.RigidBody.MovePosition(ballQueue.transform.position);

        StartBallTween(toReset);
    }

    /// <summary>
    /// Sets the launch scale from the cached ballSize and puts the ball at the launcher's local
    /// origin at once.
    /// </summary>
    void StartBallTween(Ball tweenBall)
    {
        Vector2 ballLaunchScale = new Vector2(ballSize, ballSize);
        tweenBall.transform.localScale = ballLaunchScale;
        tweenBall.transform.localPosition = Vector2.zero;
    }

    #endregion

    #region Public

    /// <summary>
    /// The lives text shows the balls beyond those needed for the remaining targets, with a floor
    /// of 0, plus one when addOneToLivesText is set. For example, a pool of 15 with 12 targets
    /// shows 4. The TextMesh shows the whole pool minus one.
    /// </summary>
    private void UpdatePoolSizeText()
	{
        int remainingPoolSize = BallPoolSize - Game.RemainingTargetCount;
        remainingPoolSize = (remainingPoolSize < 0) ? 0 : remainingPoolSize;
        if (livesText != null)
        {
            livesText.text = (addOneToLivesText ? remainingPoolSize + 1 : remainingPoolSize).ToString();
        }
        if (livesTextMesh != null)
        {
            livesTextMesh.text = (BallPoolSize - 1).ToString();
        }
    }

	[SerializeField] bool addOneToLivesText = true;

    /// <summary>
    /// Order matters. BallSize is set first so that resets use the new scale. Power-up extras are
    /// zeroed before Reset sizes the pool. initialBallPoolSize is read only after Reset has
    /// computed the pool.
    /// </summary>
    public void Init(float ballSize, int initialExtraBallCount)
    {
        BallSize = ballSize;
        this.initialExtraBallCount = initialExtraBallCount;
        powerUpExtraBallCount = 0;
        Reset();
        initialBallPoolSize = ballPoolSize;
    }

    #endregion

    #region Public ReturnBall

    /// <summary>
    /// Handles a ball that has finished its flight. Unless the game is over, the ball is reset with
    /// a new colour and the launch delay restarts; after game over it is only switched off. The
    /// lists are then updated without creating duplicates.
    /// </summary>
    public void ReturnBall(Ball toReturn)
    {
        if (toReturn == null)
        {
            return;
        }

		// A returning joker makes the queue rebuild its colours, so the ResetBall below draws from
		// the rebuilt queue.
		if (toReturn.IsJoker())
        {
            ballQueue.Reset();
		}

        if (!Game.IsGameOver)
        {
            Messenger.SendEvent(Events.kBallRetrieved, null);
            UpdatePoolSizeText();
            ResetBall(toReturn);
            if (gameObject.activeInHierarchy)
            {
                StartCoroutine(LaunchDelay());
            }
        }
        else
        {
            toReturn.Set(false);
        }

        if (!inActiveballs.Contains(toReturn))
        {
            inActiveballs.Add(toReturn);
        }
        if (activeballs.Contains(toReturn))
        {
            activeballs.Remove(toReturn);
        }
    }

    /// <summary>
    /// Rebuilds the waiting list from every child Ball, inactive ones included, and resets each
    /// one.
    /// </summary>
    public void Reset()
    {
        isFirstLaunch = true;

        // The pool size is computed before ResetBall draws colours.
        InitPoolSize();

        inActiveballs.Clear();

        Ball[] balls = GetComponentsInChildren<Ball>(true);
        inActiveballs.AddRange(balls);

        for (int i = 0; i < inActiveballs.Count; i++)
        {
			Ball ball = inActiveballs[i];
            ResetBall(ball);
		}

        // Unity cannot start a coroutine on an inactive GameObject, so the delay starts only when
        // the launcher is active in the hierarchy.
        if (gameObject.activeInHierarchy)
        {
            StartCoroutine(LaunchDelay());
        }

        CareTaker.RegisterOriginator(this);
    }

    /// <summary>
    /// Blocks launching for launchDelay seconds and applies any pending joker request to the next
    /// ball. It then allows launching again and, when a ball is waiting, sends kBallReady with that
    /// ball's colour.
    /// </summary>
    IEnumerator LaunchDelay()
    {
        IsLaunchAllowed = false;
        yield return new WaitForSeconds(launchDelay);

        Ball ball = null;
        if (inActiveballs.Count > 0)
        {
            ball = inActiveballs[0];
            if (ball != null && setNextBallAsJoker)
            {
                ball.SetAsJoker(true);
                setNextBallAsJoker = false;
            }
        }

        IsLaunchAllowed = true;
        if (ball == null)
        {
            yield break;
        }
        if(ball.SprRenderer.sprite == null) Debug.LogError("BALL ERROR!!!! NO SPRITE!!!");

        Messenger.SendEvent(Events.kBallReady, new EventData(ball.ColourType));
    }

    #endregion

    #region IOriginator implementation

    /// <summary>
    /// CareTaker update hook; it only redraws the lives text.
    /// </summary>
    public void OriginatorUpdate()
    {
        UpdatePoolSizeText();
    }

    /// <summary>
    /// Snapshots the counts and the colour of each waiting ball in list order; totalBallPoolSize
    /// gets the same value as ballPoolSize.
    /// </summary>
    public Memento RecordMemento()
    {
        BallLauncherMemento memento = new BallLauncherMemento();
        {
            memento.initialExtraBallCount = initialExtraBallCount;
            memento.powerUpExtraBallCount = powerUpExtraBallCount;
            memento.initialBallPoolSize = initialBallPoolSize;
            memento.ballPoolSize = ballPoolSize;
            memento.totalBallPoolSize = ballPoolSize;
            memento.ballColours = inActiveballs.ConvertAll(ball => ball.OwnColourType);
        }

        return memento;
    }

    /// <summary>
    /// Ignores mementos of any other type. Colours are restored by index only for as many balls as
    /// both lists hold: 4 waiting balls and 3 stored colours recolour the first 3.
    /// </summary>
    public void RevertToMemento(Memento restoreTo)
    {
        if (restoreTo.MyType != (int)MementoType.kBallLauncher)
        {
            return;
        }

        BallLauncherMemento m = (BallLauncherMemento)restoreTo;
        {
            initialExtraBallCount = m.initialExtraBallCount;
            initialBallPoolSize = m.initialBallPoolSize;
            ballPoolSize = m.ballPoolSize;
            for (int i = 0; i < inActiveballs.Count && i < m.ballColours.Count; i++)
            {
                inActiveballs[i].SetColourType(m.ballColours[i]);
            }
        }
    }

    #endregion

    /// <summary>
    /// Snapshot tagged kBallLauncher, so RevertToMemento can check the tag before casting.
    /// </summary>
    public class BallLauncherMemento : Memento
    {
        public int initialExtraBallCount, powerUpExtraBallCount;
        public int initialBallPoolSize, ballPoolSize, totalBallPoolSize;
        public List<int> ballColours;

        public BallLauncherMemento() : base((int)MementoType.kBallLauncher)
        {

        }
    }
}
