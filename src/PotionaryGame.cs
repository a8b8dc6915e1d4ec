using System;
using System.Collections.Generic;
using UnityEngine;
using States;
using MementoPattern;

/// <summary>
/// The game: it sits with the game's StateMachine, ScoreManager and PurchaseManager, owns the
/// current level, and joins the launcher, the queue and the core factory to the game's events.
/// </summary>
public class PotionaryGame : MonoBehaviour, IEventListener
{
	/// <summary>
	/// The colour type a joker ball reports; every funnel takes it. -1 is kFail and -2 is the
	/// "no colour" of the messages, so neither is valid.
	/// </summary>
	public const int kJokerColourType = -3;

	/// <summary>
	/// The levels that GamePlaySegmentAnalytics reports together; the star bands it sends (up to
	/// 10, above 10, above 20) fit ten levels of three stars.
	/// </summary>
	const int kLevelsPerAnalyticsSegment = 10;

	private static PotionaryGame instance;

	[SerializeField]
	private BallLauncher launcher;
	[SerializeField]
	private BallQueue ballQueue;
	[SerializeField]
	private CoreFactory coreFactory;
	[SerializeField]
	private LevelManager levelManager;
	[SerializeField]
	private ProductManager productManager;
	[SerializeField]
	private ColorWheelScriptableObject defaultCircleDefinition;
	[SerializeField]
	private float highSpecFixedTimeStep = 0.02f;
	[SerializeField]
	private bool forceGFXRebuildEachFrame;
	[SerializeField]
	private int extraBallPowerUpCount = 3;
	[SerializeField]
	private Color xmasColour = Color.red;

	private StateMachine stateMachine;
	private ScoreManager scoreManager;
	private Level level;
	private LevelID levelID;
	private LevelID nextLevelID;
	private ColorWheelScriptableObject circleDefinition;
	private List<Colour> gameColours = new List<Colour>();
	private float colourSwitchPlayTime;
	private bool paused;
	private bool saveScheduled;
	private bool winReported;
	private Action afterSave;

	static readonly Events[] myEvents = {
		Events.kGameStart, Events.kLevelNext, Events.kGameRetry, Events.kFailedAndRetry, Events.kGameCancel,
		Events.kGamePause, Events.kGameResume, Events.kAboutToLaunch, Events.kPowerUpTryApply,
		Events.kLevelUnlockTryApply, Events.kProductUnlockTryApply, Events.kExtraStarsTryApply, Events.kBallTypeSelect
	};

	#region Statics

	/// <summary>
	/// The scene's instance, looked up again once the one cached is destroyed.
	/// </summary>
	public static PotionaryGame Get
	{
		get
		{
			if (instance == null)
			{
				instance = FindObjectOfType<PotionaryGame>();
			}
			return instance;
		}
	}

	public static bool IsValidColour(int colourType)
	{
		return Get != null && colourType >= 0 && colourType < Get.GameColours.Count;
	}

	public static bool IsJokerBall(int colourType)
	{
		return colourType == kJokerColourType;
	}

	/// <summary>
	/// The colour of a colour type in the current colour pack; white for a joker or a type
	/// outside the pack.
	/// </summary>
	public static Color GetColourForType(int colourType)
	{
		return IsValidColour(colourType) ? Get.GameColours[colourType].Color : Color.white;
	}

	public static Ball GetBall()
	{
		return Get.Launcher.Ball;
	}

	public static ColorWheelScriptableObject GetCircleDefinition()
	{
		return Get.circleDefinition != null ? Get.circleDefinition : Get.defaultCircleDefinition;
	}

	public static void PauseWheel()
	{
		Get.CoreFactory.PauseWheel(true);
	}

	public static void UnPauseWheel()
	{
		Get.CoreFactory.PauseWheel(false);
	}

	/// <summary>
	/// True once the first ball of the level has been launched.
	/// </summary>
	public static bool IsFirstLaunchInlevel
	{
		get { return !Get.Launcher.IsFirstLaunch; }
	}

	public static int GetLatestLevelUnlockIndex()
	{
		return Get.levelManager.GetLatestLevelUnlockIndex();
	}

	public static bool IsLevelCompleted(LevelID levelIndex)
	{
		return Get.levelManager.IsLevelCompleted(levelIndex);
	}

	public static bool ShouldProductBeUnlocked(ProductScriptableObject product)
	{
		return Get.ScoreManager.ShouldBeUnlocked(product);
	}

	public static bool IsAllPowerUpReady()
	{
		ColorfillPreference preference = JsonDataBase.GetInstance().ColorfillPreference;
		bool jokerball = UIIngameView.CheckTimestamp(Constants.StorageKeys.kJokerballPowerupTimestamp, null, (float)preference.JokerballReplenishInMin);
		bool rollback = UIIngameView.CheckTimestamp(Constants.StorageKeys.kRollbackPowerupTimestamp, null, (float)preference.RollbackReplenishInMin);
		return jokerball && rollback;
	}

	public static bool IsDailyPrizeReady()
	{
		UIDailyPrize dailyPrize = UIPanelManager.GetInstance().GetPanel(UIPanelManager.UIPanels.kDailyPrize)[0].GetComponentInChildren<UIDailyPrize>(true);
		return dailyPrize != null && dailyPrize.IsDailyPrizeWheelReady();
	}

	/// <summary>
	/// December, by the server's clock, is the holiday period.
	/// </summary>
	public static bool IsXmas()
	{
		return ServerClock.GetInstance().Now.Month == 12;
	}

	public static Color GetXMasColour()
	{
		return Get.xmasColour;
	}

	#endregion

	#region Instance

	public Level Level { get { return level; } }

	public List<LevelScriptableObject> LevelAssets { get { return levelManager.LevelAssets; } }

	public List<ProductScriptableObject> ProductAssets { get { return productManager.ProductAssets; } }

	public List<Colour> GameColours { get { return gameColours; } }

	public ScoreManager ScoreManager
	{
		get
		{
			if (scoreManager == null)
			{
				scoreManager = GetComponent<ScoreManager>();
			}
			return scoreManager;
		}
	}

	public BallLauncher Launcher { get { return launcher; } }

	public CoreFactory CoreFactory { get { return coreFactory; } }

	public bool DemoMode { get; set; }

	/// <summary>
	/// Set while a level is up, so the next start first takes the level down.
	/// </summary>
	public bool LevelTransitionRequired { get; set; }

	public bool ForceGFXRebuildEachFrame { get { return forceGFXRebuildEachFrame; } }

	public float HighSpecFixedTimeStep { get { return highSpecFixedTimeStep; } }

	public int BonusStarTriedFlag { get; set; }

	public int RateUsTriedFlag { get; set; }

	public int LastFailedLevelIndex { get; set; }

	public int ConsecutiveFailCount { get; set; }

	/// <summary>
	/// The targets still open over all funnel goals.
	/// </summary>
	public int RemainingTargetCount
	{
		get
		{
			int count = 0;
			foreach (Goal goal in coreFactory.CommonFunnelGoals)
			{
				count += Mathf.Max(0, goal.RemainingTargetCount);
			}
			return count;
		}
	}

	public int TotalDesiredTargetCount
	{
		get
		{
			int count = 0;
			foreach (Goal goal in coreFactory.CommonFunnelGoals)
			{
				count += goal.TotalTarget;
			}
			return count;
		}
	}

	public int LeftOverBallCount { get { return launcher.BallPoolSize; } }

	public int PowerUpExtraBallCount { get { return launcher.PowerUpExtraBallCount; } }

	public int TotalExtraBallCount { get { return launcher.InitialExtraBallCount + launcher.PowerUpExtraBallCount; } }

	/// <summary>
	/// Over when every target is filled or no shot is left.
	/// </summary>
	public bool IsGameOver { get { return RemainingTargetCount <= 0 || launcher.IsPoolEmpty; } }

	public int GetBallType()
	{
		List<int> balls = GetCompleteLaunchableBallList();
		return balls.Count > 0 ? balls[0] : Helper.ToInt(ColourTypes.kFail);
	}

	/// <summary>
	/// A new list with one colour type for each remaining target.
	/// </summary>
	public List<int> GetCompleteLaunchableBallList()
	{
		List<int> balls = new List<int>();
		foreach (Goal goal in coreFactory.CommonFunnelGoals)
		{
			for (int i = 0; i < goal.RemainingTargetCount; i++)
			{
				balls.Add(goal.ColourType);
			}
		}
		return balls;
	}

	/// <summary>
	/// The level's result is saved, and the next level unlocked, at the next frame.
	/// </summary>
	public void ScheduleSave(Action afterSave)
	{
		saveScheduled = true;
		this.afterSave = afterSave;
	}

	void Save()
	{
		saveScheduled = false;
		LevelManager.LevelSaveData saved = LevelManager.LoadLevelSave(levelID);
		if (!saved.Completed)
		{
			AnalyticsWrapper.LevelStatusCompletedAnalytics(levelID);
		}
		int bestScore = Mathf.Max(saved.Score, ScoreManager.CurrentBestScore);
		int bestStars = Mathf.Max(saved.Stars, ScoreManager.CurrentLevelStarCount);
		saved.SetData(levelID.levelIndex, levelID.gameMode, true, true, bestScore, bestStars, saved.Skipped);
		LevelManager.SaveLevel(saved);
		UnlockLevel(new LevelID(levelID.levelIndex + 1, levelID.gameMode));

		Storage.Save(Constants.StorageKeys.kLastPlayedLevel, levelID);
		Storage.Save(Constants.StorageKeys.kLastPlayResult, bestStars);

		if (afterSave != null)
		{
			afterSave();
			afterSave = null;
		}
		// The success screen saves again each time it comes back; the win is reported once.
		if (!winReported)
		{
			winReported = true;
			SendGamePlayAnalytics();
			ReportScores();
		}
	}

	/// <summary>
	/// The two leaderboards: the levels completed and the challenge score, the sum of the best
	/// scores of the challenge levels.
	/// </summary>
	void ReportScores()
	{
		int challengeScore = 0;
		for (int i = 0; i < LevelAssets.Count; i++)
		{
			challengeScore += LevelManager.LoadLevelSave(new LevelID(i, "Challenge")).Score;
		}
		Social.ReportScore(LevelManager.GetCompletedLevelCount(), GPGSIds.leaderboard_total_levels_completed, reported => { });
		Social.ReportScore(challengeScore, GPGSIds.leaderboard_challenge_score_leaderboard, reported => { });
	}

	/// <summary>
	/// After each win and what it unlocked, where the player stands; and once the last level of a
	/// block of ten challenge levels is won, the stars and valid retries of that block.
	/// </summary>
	void SendGamePlayAnalytics()
	{
		AnalyticsWrapper.GamePlayAnalytics(GetLatestLevelUnlockIndex(), LevelManager.GetCompletedLevelCount(), ProductManager.GetUnlockedProductCount(ProductAssets));
		if (levelID.gameMode != "Challenge" || (levelID.levelIndex + 1) % kLevelsPerAnalyticsSegment != 0)
		{
			return;
		}
		GamePlayStatistics.Data stats = GamePlayStatistics.GetInstance().ChallengeModeLifetime;
		int first = levelID.levelIndex + 1 - kLevelsPerAnalyticsSegment, stars = 0, retries = 0;
		for (int i = first; i <= levelID.levelIndex; i++)
		{
			stars += stats.LevelResult[i];
			retries += Mathf.Max(0, stats.LevelValidRetryCount[i]);
		}
		AnalyticsWrapper.GamePlaySegmentAnalytics(string.Format("Levels{0}To{1}", first + 1, levelID.levelIndex + 1), stars, retries);
	}

	static void UnlockLevel(LevelID toUnlock)
	{
		if (toUnlock.levelIndex >= Get.LevelAssets.Count)
		{
			return;
		}
		LevelManager.LevelSaveData save = LevelManager.LoadLevelSave(toUnlock);
		if (!save.Unlocked)
		{
			save.SetData(toUnlock.levelIndex, toUnlock.gameMode, save.Completed, true, save.Score, save.Stars, save.Skipped);
			LevelManager.SaveLevel(save);
		}
	}

	/// <summary>
	/// A ball unlocked by stars, the prize wheel or its conditions is saved as owned and selected.
	/// </summary>
	static void UnlockProduct(int productIndex)
	{
		ProductManager.ProductSaveData save = ProductManager.LoadProductSave(productIndex);
		save.SetData(productIndex, true);
		ProductManager.SaveProduct(save);
		Messenger.SendEvent(Events.kBallTypeSelect, new EventData(productIndex));
	}

	/// <summary>
	/// Loads the level asked for last and builds its cores with copies of their goals.
	/// </summary>
	public void InitLevel()
	{
		CareTaker.ClearHistory();
		Messenger.SendEvent(Events.kGameReset);

		int assetIndex = Mathf.Clamp(nextLevelID.levelIndex, 0, (DemoMode ? levelManager.DemoLevelAssets.Count : LevelAssets.Count) - 1);
		LevelScriptableObject asset = DemoMode ? levelManager.DemoLevelAssets[assetIndex] : LevelAssets[assetIndex];
		level = DemoMode ? levelManager.LoadDemoLevel(assetIndex) : levelManager.LoadLevel(nextLevelID);
		levelID = new LevelID(level.Index, level.GameMode);
		gameColours = DemoMode || levelManager.CurrentGameColours == null ? asset.gameColoursScrObj.gameColours : levelManager.CurrentGameColours;
		circleDefinition = asset.wheelGraphicsScrObj;

		for (int i = 0; i < level.funnelCores.Count; i++)
		{
			coreFactory.AddFunnelCore(i, level.funnelCores[i], CopyGoals(level.funnelCores[i]));
		}
		for (int i = 0; i < level.blockerCores.Count; i++)
		{
			coreFactory.AddBlockerCore(i, level.blockerCores[i], CopyGoals(level.blockerCores[i]));
		}
		for (int i = 0; i < level.blockerConveyors.Count; i++)
		{
			coreFactory.AddBlockerConveyor(i, level.blockerConveyors[i], CopyGoals(level.blockerConveyors[i]));
		}

		colourSwitchPlayTime = 0f;
		paused = false;
		winReported = false;
		LevelTransitionRequired = true;
		Messenger.SendEvent(Events.kLevelLoaded, new EventData(levelID));
	}

	/// <summary>
	/// The goals are copied so a colour switch never changes the level asset.
	/// </summary>
	static List<GoalBluePrint> CopyGoals(CoreSetup setup)
	{
		List<GoalBluePrint> goals = new List<GoalBluePrint>();
		foreach (AttachmentSetup attachment in setup.AttachmentSetupData)
		{
			goals.Add(attachment.goalSetup != null ? new GoalBluePrint(attachment.goalSetup) : null);
		}
		return goals;
	}

	public void InitQueue()
	{
		ballQueue.Reset();
	}

	public void InitLauncher()
	{
		launcher.gameObject.SetActive(true);
		// The ball's sprite is chosen first: Init hands it on to every ball.
		ProductManager.ProductPageSettings options = ProductManager.GetProductPageOptions();
		launcher.SelectBall(options != null && options.IsSelectedProductIndexValid() ? options.selectedProductIndex : 0);
		launcher.Init(level.BallSize, level.ExtraBallCount);
		launcher.SetIdle(true);
	}

	public void RemoveLauncher()
	{
		launcher.SetIdle(false);
		launcher.gameObject.SetActive(false);
	}

	/// <summary>
	/// Forgets the level once its cores are cleared.
	/// </summary>
	public void Reset()
	{
		level = null;
		circleDefinition = null;
		LevelTransitionRequired = false;
		CareTaker.ClearHistory();
	}

	/// <summary>
	/// The state machine leaves the current level first when one is up, then goes to the given
	/// state.
	/// </summary>
	void GoTo(StateID target)
	{
		if (LevelTransitionRequired)
		{
			stateMachine.SetNextState(StateID.kTransitionOut);
			stateMachine.GetNextState().NextStateID = target;
		}
		else
		{
			stateMachine.SetNextState(target);
		}
	}

	#endregion

	#region MonoBehaviour

	void Awake()
	{
		instance = this;
		stateMachine = GetComponent<StateMachine>();
		LastFailedLevelIndex = -1;
	}

	void OnEnable()
	{
		Messenger.AddListeners(this, myEvents);
	}

	void OnDisable()
	{
		Messenger.RemoveListener(this);
	}

	void Update()
	{
		if (saveScheduled)
		{
			Save();
		}

		// The level's colours switch every SwitchColourInterval of play: not while paused, nor once
		// the level is won or lost.
		if (level != null && level.SwitchColours && level.SwitchColourInterval > 0f
			&& stateMachine.IsInState(StateID.kPlay) && !paused && !IsGameOver
			&& (colourSwitchPlayTime += Time.deltaTime) >= level.SwitchColourInterval)
		{
			colourSwitchPlayTime = 0f;
			coreFactory.SwitchColours();
			ballQueue.SwitchColours();
			launcher.SwitchColour();
		}
	}

	#endregion

	public void OnIncomingEvent(Events eventID, EventData data)
	{
		switch (eventID)
		{
			case Events.kGameStart:
				nextLevelID = data.GetData<LevelID>();
				GoTo(StateID.kTransitionIn);
				break;
			case Events.kLevelNext:
				nextLevelID = new LevelID(levelID.levelIndex + 1, levelID.gameMode);
				GoTo(StateID.kTransitionIn);
				break;
			case Events.kGameRetry:
			case Events.kFailedAndRetry:
				nextLevelID = levelID;
				GoTo(StateID.kTransitionIn);
				break;
			case Events.kGameCancel:
				GoTo(StateID.kIdle);
				break;
			case Events.kGamePause:
				paused = true;
				PauseWheel();
				break;
			case Events.kGameResume:
				paused = false;
				UnPauseWheel();
				break;
			case Events.kAboutToLaunch:
				// Recorded before the shot changes anything, so a rollback undoes it.
				CareTaker.Record();
				break;
			case Events.kPowerUpTryApply:
				ApplyPowerUp(data.GetData<PowerUpID>());
				Messenger.SendEvent(Events.kPowerUpApplied, data);
				break;
			case Events.kLevelUnlockTryApply:
				UnlockLevel(data.GetData<LevelID>());
				break;
			case Events.kProductUnlockTryApply:
				UnlockProduct(data.GetData<int>());
				break;
			case Events.kExtraStarsTryApply:
				ScoreManager.PurchaseManager.starCurrency.AddAmount(data.GetData<int>());
				ScoreManager.UpdateTotalStars();
				break;
			case Events.kBallTypeSelect:
				productManager.SelectProduct(data.GetData<int>());
				ProductManager.SaveProductPageOptions(ProductManager.GetProductPageOptions());
				launcher.SelectBall(data.GetData<int>());
				break;
		}
	}

	void ApplyPowerUp(PowerUpID powerUp)
	{
		switch (powerUp)
		{
			case PowerUpID.kExtraBall:
				launcher.AddPowerUpExtraBall(extraBallPowerUpCount);
				break;
			case PowerUpID.kRollBack:
				CareTaker.Revert();
				Messenger.SendEvent(Events.kRollBack);
				break;
			case PowerUpID.kJokerBall:
				launcher.SetNextBallAsJoker(true);
				break;
		}
	}
}
