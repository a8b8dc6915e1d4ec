/*
 * Drives the game's menu flow as a singleton MonoBehaviour. It listens to every Messenger event,
 * maps each one to a handler on first arrival, and turns them into StateMachine transitions, panel
 * activation and message-panel requests. Panels are GameObject arrays held in UIPanelCollection
 * and looked up by the integer value of a UIPanels entry. Rewarded-advert flows (power-ups, level
 * unlock, stars) pause audio and show an advert; on success they park one action in a shared slot
 * that runs after a short loading delay, and on failure they show an error through the message
 * panel. Start must run Init before events are expected, since Init registers the listener and
 * sets the first state.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using System.Text;
using States;
using UnityEngine.EventSystems;
using System.IO;

/// <summary>
/// RequireComponent makes Unity add a StateMachine to the same GameObject, which the StateMachine
/// property below fetches with GetComponent.
/// </summary>
[RequireComponent(typeof(StateMachine))]
public class UIPanelManager : MonoBehaviour, IEventListener {
	/// <summary>
	/// Cached singleton. OnDestroy clears it, so the next GetInstance call searches the scene
	/// again.
	/// </summary>
	private static UIPanelManager _instance;

	/// <summary>
	/// On first use, finds the object tagged "UI Panel Manager" and caches its UIPanelManager
	/// component; later calls return the cached one.
	/// </summary>
	public static UIPanelManager GetInstance() {
		if (_instance == null) {
			GameObject instance = GameObject.FindGameObjectWithTag("UI Panel Manager");
			_instance = instance.GetComponent<UIPanelManager>(); 
		}
		return _instance;
	}

	/// <summary>
	/// The integer value of each entry is used as an index into UIPanelCollection, so the
	/// serialized list must hold panels in this exact order. For example, kLoading (13) must be the
	/// fourteenth element. kCount is not a panel; it marks the number of entries.
	/// </summary>
	public enum UIPanels {
		kMainMenu,                      // 0                
		kLevelMenu,                     // 1
		kInGameMenu,                    // 2
		kGamePauseMenu,                 // 3
		kGameFailMenu,                  // 4
		kGameSuccessMenu,               // 5
		kGameHelpPane,                  // 6
		kGameAdInterstitialPane,        // 7
		kGameMoreBallMenu,              // 8
		kGameShopPanel,                 // 9
		kInfoPanel,                     // 10
		kIAPPanel,                      // 11
		kMessagePanel,                  // 12
		kLoading,                       // 13
		kDailyPrize,                    // 14
		kSettings,                      // 15
		kPowerups,                      // 16
		kRateUs,						// 17
		kDemo,							// 18
		kCount,	    
	}

	/// <summary>
	/// Maps a panel type to a list of prefab path strings, read through GetPanelObjectPrefabsPaths.
	/// </summary>
	[SerializeField]
	private UIPanelStringPaths uiPanelPrefabPaths = new UIPanelStringPaths();

	/// <summary>
	/// Indexed by UIPanels value. GetActivePanelIDs reads each entry's PanelType and
	/// DisableActivePanel indexes back with it, so each element's PanelType must equal its
	/// position.
	/// </summary>
	[SerializeField]
	private List<UIPanel> UIPanelCollection = new List<UIPanel>();

	[SerializeField]
	private UIInfoPanelContentDictionary infoMessages = new UIInfoPanelContentDictionary();

	/// <summary>
	/// Buttons whose flash and ray effects show the power-up refill state;
	/// UpdatePowerUpChargeButton drives them.
	/// </summary>
	[SerializeField]
	private List<BackgroundEffect> powerUpChargeButtons;

	[SerializeField]
	private List<BackgroundEffect> dailyPrizeButtons;


	[SerializeField]
	private List<BackgroundEffect> shopButtons;

	/// <summary>
	/// Graphic used to cover the UI. Init enables it black, SetWin makes it clear during the
	/// success delay, and SetWinStateDelay disables it.
	/// </summary>
	[SerializeField]
	private SimpleGraphic touchBlocker;

	/// <summary>
	/// Remembers which state opened the shop, IAP or powerups panel, keyed by that panel, so
	/// OnShopClose can return there. Only one entry per panel exists: a new open replaces an
	/// entry that a close other than OnShopClose left behind.
	/// </summary>
	private Dictionary<UIPanels, StateID> customOriginStates = new Dictionary<UIPanels, StateID>();

	//
	// Message Data
	//
	[SerializeField]
	private float successMenuDelaySecs = 1.5f;

	public SimpleGraphic UITouchBlocker { get { return touchBlocker; } }

	public UIPanelStringPaths UiPanelPrefabPaths {
		get {
			return uiPanelPrefabPaths;
		}
	}

	/// <summary>
	/// Returns the stored path list for the panel type, or null when the type has no entry.
	/// </summary>
	public List<string> GetPanelObjectPrefabsPaths(UIPanels panelType) {
		List<string> prefabs = null;
		if (uiPanelPrefabPaths.TryGetValue(panelType, out prefabs)) {
			return prefabs;
		}
		return null;
	}

	[SerializeField]
	private ScoreManager scoreManager;

	/// <summary>
	/// Falls back to the ScoreManager on the PotionaryGame object when the serialized field is
	/// unassigned, and caches it. Code that reads the scoreManager field directly, such as
	/// ClearMessages, TryUnlockAndSelect and the star reward button, does not trigger this lookup.
	/// </summary>
	public ScoreManager ScoreManager {
		get {
			if (scoreManager == null) {
				scoreManager = FindObjectOfType<PotionaryGame>().GetComponent<ScoreManager>();
			}
			return scoreManager;
		}
	}

	[SerializeField]
	private PurchaseManager purchaseManager;
	/// <summary>
	/// Same lazy fallback as ScoreManager, fetching the PurchaseManager from the PotionaryGame
	/// object.
	/// </summary>
	public PurchaseManager PurchaseManager {
		get {
			if(purchaseManager == null) {
				purchaseManager = FindObjectOfType<PotionaryGame>().GetComponent<PurchaseManager>();
			}
			return purchaseManager;
		}
	}

//
// UPDATES CALLS

	public void UpdateShopButtons(bool flash) {
		// Turns flash and rays on or off for every shop button; null slots in the list are
		// skipped.
		for (int i = 0; i < shopButtons.Count; i++) {
			if (shopButtons[i] != null) {
				if (flash) {
					shopButtons[i].StartFlashIfNotFlashing();
					shopButtons[i].StartRaysIfNotRaying();
				} else {
					shopButtons[i].StopFlash();
					shopButtons[i].StopRays();
				}
			}
		}
	}

	public bool IsNewProductInShop() {
		return true;
	}

	/// <summary>
	/// Clears pending messages on the score manager and the message manager. Each is skipped when
	/// its serialized reference is unassigned.
	/// </summary>
	public void ClearMessages() {
		if (scoreManager != null) {
			scoreManager.ClearMessages();
		}
		if (messaging != null) {
			messaging.ClearMessages();
		}
	}

	[SerializeField]
	private MessageManager messaging = null;

	private StateMachine stateMachine = null;
	/// <summary>
	/// Fetches the StateMachine from this GameObject on first access and logs an error if it is
	/// missing.
	/// </summary>
	private StateMachine StateMachine {
		get {
			if (stateMachine == null) {
				stateMachine = GetComponent<StateMachine>();
				if (stateMachine == null) {
					Debug.LogError("Warning! Could not Find StateMachine Object in main Game Object");
				}
			}
			return stateMachine;
		}
	}

	//
	//	Loading Flag
	//
	public bool Loading {
		// Write-only switch for the loading panel. True shows the panel with whatever text it
		// already has, because the null data leaves the message unchanged; false hides it.
		set {
			if(value) {
				OnShowLoading(null);
			} else {
				OnHideLoading(null); 
			}
		}
	}

	/// <summary>
	/// Shows the text as a normal-size game-info message, and does nothing when no MessageManager
	/// is assigned.
	/// </summary>
	public void UpdateGameStateText(Constants.UIMessages textMessage) {
		if (messaging != null) {
			messaging.DisplayMessage(	textMessage, 
										Constants.UIMessageBehaviours.kGameInfo,
										MessageQueue.UIMessageSizes.kNormal
										);		
		}
	}
	
	/// <summary>
	/// Created once in Init, and only when a MessageManager is assigned. It receives the serialized
	/// scoreManager field, which may still be null at that point.
	/// </summary>
	private GamePlayConditionManager gamePlayConditionsCheck;

	// REGISTRATION:
	private void Init() {
		// RESOLUTION SETUP FOR ANDROID PLATFORMS
		SetupCustomDragThreshold();

		if(gamePlayConditionsCheck == null && messaging != null) {
			gamePlayConditionsCheck = new GamePlayConditionManager(messaging, scoreManager);
		}

		// Registers for every event value from 0 up to kCount. Which of them actually do something
		// is decided by the map built in InitEvents.
		for (int i = 0; i < Helper.ToInt(Events.kCount); i++) {
			Messenger.AddListener(this, (Events)i);
		}

		touchBlocker.color = Color.black;
		touchBlocker.enabled = true;

		// Init runs from Start and again on kAppLoaded and kLevelUnloaded. Each of those events
		// therefore also sets the main menu state and repeats the listener registration.
		StateMachine.SetNextState(StateID.kGameMenuMain, true);
	}

	void Start () {
		Init();
		// The first rate-us attempt comes 60 seconds after start; TryAskingRateUs reschedules
		// itself while it cannot ask yet.
		Invoke("TryAskingRateUs", 60);
	}

	/// <summary>
	/// Event-to-handler map, filled once by InitEvents when the first event arrives.
	/// </summary>
	private Dictionary<Events, Action<EventData>> eventActions;

	#region Event Reactions:
	// Listens to:
	private void SetPause(EventData data) {		
		StateMachine.SetNextState(StateID.kGameMenuPause);
	}

	private void SetUnPause(EventData data) {
		StateMachine.SetNextState(StateID.kGameMenuInGame);
	}

	/// <summary>
	/// Finds the panel of the current state and returns to the state that opened it. Without a
	/// stored origin for that panel it falls back to the idle state. Example: if the shop opens
	/// while kGameMenuLevelSelect is current, that ID is stored under kGameShopPanel, and closing
	/// the shop sets kGameMenuLevelSelect and removes the entry.
	/// </summary>
	private void OnShopClose(EventData data) {
		StateID outputID = StateID.kFail;
		UIPanels p = ((UIState)StateFactory.GetState(StateMachine.CurrentStateID, StateMachine)).MyPanelID;
		if (customOriginStates.Count > 0 && customOriginStates.TryGetValue(p, out outputID)) {
			StateMachine.SetNextState(outputID);
			// The stored origin is removed after use.
			customOriginStates.Remove(p);
		} else {
			SetIdle(data);
		}
	}

	private void SetIdle(EventData data) {
		StateMachine.SetNextState(StateID.kGameMenuIdle);
	}

	private void SetIdleFade(EventData data) {
		StateMachine.SetNextState(StateID.kGameMenuIdle);
	}
	
	private void SetAppLoaded(EventData data) {
		Init();
	}

	/// <summary>
	/// Runs successMenuDelaySecs after SetWin via Invoke. It shows the success menu, asks for the
	/// celebration effect, and disables the blocker, setting its colour back to black.
	/// </summary>
	private void SetWinStateDelay() {
		StateMachine.SetNextState(StateID.kGameMenuSuccess);
		Messenger.SendEvent(Events.kCelebrationEffectRequested);
		touchBlocker.enabled = false;
		touchBlocker.color = Color.black;

	}
	
	/// <summary>
	/// In demo mode a win changes nothing here. Otherwise a transparent blocker is enabled for the
	/// delay (1.5 seconds by default) before the success menu appears.
	/// </summary>
	private void SetWin(EventData data) {
		if (PotionaryGame.Get.DemoMode) {
			return;
		}
		touchBlocker.color = Color.clear;
		touchBlocker.enabled = true;
		Invoke("SetWinStateDelay", successMenuDelaySecs);
	}
	
	private void SetFail(EventData data) {
		StateMachine.SetNextState(StateID.kGameMenuFail);
	}

	/// <summary>
	/// Clears the game-state text only when the event carries true.
	/// </summary>
	private void SetAboutToLaunch(EventData data) {
		if (data.GetData<bool>()) {
			UpdateGameStateText(Constants.UIMessages.kEmpty);
		}
	}

	private void SetRevertState(EventData data) {
		if (data != null) {
			StateMachine.SetPreviousState();
		}
	}

	/// <summary>
	/// Clears the demo redirect flag, then shows the help pane by toggling its objects directly
	/// rather than through a state change.
	/// </summary>
	private void ActivateHelp(EventData data) {
		DemoController.GetInstance().IsRedirectingGameAfterDemoEnd = false;
		SetPanelActive(UIPanelManager.UIPanels.kGameHelpPane, setValue:true);
	}

	/// <summary>
	/// Handles kGameTryLose. With an extra-ball count of zero or less it moves to the query state;
	/// otherwise it moves to the fail state.
	/// </summary>
	private void Query(EventData data) {
		if (PotionaryGame.Get.PowerUpExtraBallCount <= 0) {
			StateMachine.SetNextState(StateID.kGameMenuQuery);
		} else {
			StateMachine.SetNextState(StateID.kGameMenuFail);
		}
	}
	
	/// <summary>
	/// Unregisters from every event value and clears the singleton so a replacement instance can be
	/// found.
	/// </summary>
	private void OnDestroy() {
		gamePlayConditionsCheck = null;
		for (int i = 0; i < Helper.ToInt(Events.kCount); i++) {
			Messenger.RemoveListener(this, (Events)i);
		}
		_instance = null;
		
	}

	/// <summary>
	/// Asks only while the main menu is current and the rate-us view allows it, and stops after
	/// asking once. Otherwise it tries again every 300 seconds. The CancelInvoke in
	/// DisableButtonEffects also ends this loop.
	/// </summary>
	private void TryAskingRateUs() {
		if (StateMachine.CurrentStateID == StateID.kGameMenuMain &&
		    UIRateUsView.MayIAppear()) 
		{
			Messenger.SendEvent(Events.kAskRateApp);
		} else {
			Invoke("TryAskingRateUs", 300);
		}
	}
	#endregion

	/// <summary>
	/// Returns the GameObjects of the panel at the enum's index, or null when the collection is
	/// empty. Only emptiness is checked, so the index must lie within the list.
	/// </summary>
	public GameObject[] GetPanel(UIPanelManager.UIPanels panelType) {
		if (!Assert) {
			return null;
		}
		return UIPanelCollection[Helper.ToInt(panelType)].PanelObjects;
	}


	/// <summary>
	/// Sets the active flag on each object in the array; the array must not be null.
	/// </summary>
	public void SetPanelActive(GameObject[] panels, bool setValue) {
		for (int i = 0; i < panels.Length; i++) {
			panels[i].SetActive(setValue);
		}
	}

	/// <summary>
	/// A panel counts as active when its first object is active itself; activeSelf ignores the
	/// parents. Each panel therefore needs at least one object.
	/// </summary>
	private List<UIPanelManager.UIPanels> GetActivePanelIDs() {
		List<UIPanel> activePanels = UIPanelCollection.FindAll(x=>x.PanelObjects[0].activeSelf);
		List<UIPanelManager.UIPanels> outputIDs = new List<UIPanelManager.UIPanels>();
		for (int i = 0; i < activePanels.Count; i++) {
			outputIDs.Add(activePanels[i].PanelType);
		}
		return outputIDs;
	}

	/// <summary>
	/// Deactivates every panel found active, by type, through the bounds-checked SetPanelActive
	/// overload.
	/// </summary>
	public void DisableActivePanel() {
		List<UIPanelManager.UIPanels> activePanels = GetActivePanelIDs();
		for (int i = 0; i < activePanels.Count; i++) { 
			SetPanelActive(activePanels[i], false);
		}
	}

	/// <summary>
	/// Does nothing when the type's index is beyond the collection, and logs an error when the
	/// entry or its object array is null. Objects are reached through GetPanelObject rather than
	/// through the array directly.
	/// </summary>
	public void SetPanelActive(UIPanelManager.UIPanels panelType, bool setValue) {
		if (UIPanelCollection != null && UIPanelCollection.Count > 0 && UIPanelCollection.Count > Helper.ToInt(panelType)) {
			UIPanel selectedPanel = UIPanelCollection[Helper.ToInt(panelType)];
			if (selectedPanel != null && selectedPanel.PanelObjects != null) {
				for (int i = 0; i < selectedPanel.PanelObjects.Length; i++) {
					selectedPanel.GetPanelObject(i, this).SetActive(setValue);
				} 
			} else {
				Debug.LogError("Attempting to access NULL panel reference with UI Panel ID: " + panelType.ToString());
			}
		}
	}

	/// <summary>
	/// True when the panel collection has at least one entry; GetPanel uses this as its only guard.
	/// </summary>
	private bool Assert { 
		get { return UIPanelCollection != null && UIPanelCollection.Count > 0; } 
	}


	/// <summary>
	/// Ignores requests whose event data is null. Otherwise it reads the payload as DataType and
	/// forwards it together with the view info.
	/// </summary>
	void OnRewardRequest<RewardType, DataType>(EventData data, UIMessagePanelView.ViewInfo vInfo
	                                           ) where RewardType : Reward<DataType>, new() where DataType : struct {
		if (data != null) {
			RewardRequest<RewardType, DataType>(data.GetData<DataType>(), vInfo);
		}
	}

	/// <summary>
	/// Builds a reward, sets its data and activates it at once with a null argument, without
	/// showing any message panel.
	/// </summary>
	public static void PassiveRewardRequest<RewardType, DataType>(DataType data) where RewardType : Reward<DataType>, new() where DataType : struct {
		RewardType reward = new RewardType();
		reward.Set(data);
		reward.ActivateReward(null);
	}
	
	/// <summary>
	/// Only the view info travels on, sent as kShowMessagePanel; the data argument is not used
	/// here. Rewards are activated by the button actions that the callers set on the view.
	/// </summary>
	public void RewardRequest<RewardType, DataType>(DataType data, UIMessagePanelView.ViewInfo info) where RewardType : Reward<DataType>, new() where DataType : struct {
		Messenger.SendEvent(Events.kShowMessagePanel, new EventData(info));
	}

	void SetupPowerupTimestamp(string timestampName, double lifetime) {

		// Waits for the server clock so the timestamp is not based on unsynced time. Invoke can
		// only call a method without arguments, so the retry is a coroutine that keeps
		// timestampName and lifetime.
		if(!ServerClock.GetInstance().IsSynced){
			StartCoroutine(RetrySetupPowerupTimestamp(timestampName, lifetime));
			return;
		}

		// Saves, under the given key, a timestamp built from the synced server time and the given
		// lifetime.
		Storage.Save(
			timestampName,
			SecureTimestamp.Create(ServerClock.GetInstance().Now, lifetime));

	}

	/// <summary>
	/// Waits one second, then calls SetupPowerupTimestamp again, which repeats this until the clock
	/// reports synced.
	/// </summary>
	System.Collections.IEnumerator RetrySetupPowerupTimestamp(string timestampName, double lifetime) {
		yield return new WaitForSeconds(1.0f);
		SetupPowerupTimestamp(timestampName, lifetime);
	}

	/// <summary>
	/// The extra ball is granted only after a rewarded advert. Audio pauses, and on success the
	/// power-up action is parked in delayInvokeAction and runs 2 seconds later behind the loading
	/// panel. On failure audio resumes and an error view appears, using the advert's own error text
	/// when there is one and the localised generic text otherwise. Every other power-up runs its
	/// action at once.
	/// </summary>
	private void OnPowerUpRequest (EventData data) {

		PowerUpReward pReward = new PowerUpReward();
		PowerUpID puid = data.GetData<PowerUpID>();
		pReward.Set(puid);

		// Shared by both paths. The joker ball only records its used flag and replenish timestamp.
		// Rollback also activates its reward right away. Any other power-up shows a notice whose
		// OK button activates the reward and then goes to the in-game state instead of the
		// previous one.
		Action<object> powerupAction = new Action<object>(args => {
			if (puid == PowerUpID.kExtraBall) {
				AudioListener.pause = false;
				AnalyticsWrapper.AdvertPlayAnalytics("ExtraBalls");
			}
			// Supplies the replenish times, converted to double for the timestamp lifetime.
			ColorfillPreference pref = JsonDataBase.GetInstance().ColorfillPreference;

			if (puid == PowerUpID.kJokerBall) {
				Storage.Save(Constants.StorageKeys.kJokerballPowerupUsedFlag, true);
				SetupPowerupTimestamp(
					Constants.StorageKeys.kJokerballPowerupTimestamp, 
					(double)(pref.JokerballReplenishInMin));
			} else if(puid == PowerUpID.kRollBack) {
				Storage.Save(Constants.StorageKeys.kRollbackPowerupUsedFlag, true);
				SetupPowerupTimestamp(
					Constants.StorageKeys.kRollbackPowerupTimestamp, 
					(double)(pref.RollbackReplenishInMin));
				pReward.ActivateReward(null);//Rollback and Jokerball doesn't need any response
			} else {
				UIMessagePanelView.ViewInfo vI = UIMessagePanelView.CreateNotifyMessageView(
					null,
					LocalisedText.GetInstance()["PowerupActivated"]
				);
				vI.OkButtonAction = pReward.ActivateReward;
				vI.DoNotSwitchToPreviousState = true;
				vI.SwitchToGivenState = true;
				vI.stateToRestore = StateID.kGameMenuInGame;

				this.OnRewardRequest<PowerUpReward, PowerUpID>(data, vI);
			}


		});

		if (puid == PowerUpID.kExtraBall) {

			AudioListener.pause = true;

			AdvertisementWrapper.ShowRewardVideoAdvert(new Action<object>(
				(args) => {
					delayInvokeAction = delegate(EventData obj) {
						powerupAction(null);
					};
					delayInvokeActionData = null;
					
					Loading = true;
					Invoke("DalayEventInvokeHandler", 2.0f);
					
				}),
			                                           new Action<object>( 
				(args) => {
					AudioListener.pause = false;
					if (string.IsNullOrEmpty(AdvertisementWrapper.LastErrorMessage)) {
						UIMessagePanelView.ViewInfo vI = UIMessagePanelView.CreateErrorMessageView(LocalisedText.GetInstance()["RewardVideoError"]);
						this.OnRewardRequest<PowerUpReward, PowerUpID>(data, vI);
					} else {
						UIMessagePanelView.ViewInfo vI = UIMessagePanelView.CreateErrorMessageView(
							AdvertisementWrapper.LastErrorMessage);
						this.OnRewardRequest<PowerUpReward, PowerUpID>(data, vI);
					}
			}));
		} else {
			AudioListener.pause = false;
			powerupAction(null);
		}
		
	}
	/// <summary>
	/// A single shared slot holding the action to run after a loading delay, and its argument. The
	/// advert callbacks fill it and DalayEventInvokeHandler consumes it. A second request made
	/// before the handler fires replaces the first.
	/// </summary>
	Action<EventData> delayInvokeAction;
	EventData delayInvokeActionData;
	
	/// <summary>
	/// Invoked by name after the delay. It hides the loading panel, then runs the parked action
	/// with its data. The slot is not cleared, so each flow sets it before scheduling this handler.
	/// </summary>
	void DalayEventInvokeHandler() {
		OnHideLoading(null);
		delayInvokeAction(delayInvokeActionData);
	}
	
	/// <summary>
	/// Unlike the power-up flow, the action is parked before the advert starts, with the original
	/// event data, and runs 0.5 seconds after a successful advert. On failure an error view is
	/// shown, built with the requested target level.
	/// </summary>
	private void OnLevelUnlockRequest(EventData data) {
		Action<EventData> levelUnlockAction = new Action<EventData>((EventData edata) => {
			AudioListener.pause = false;
			AnalyticsWrapper.AdvertPlayAnalytics("UnlockNextLevel");

			// The payload carries both the level to unlock and whether to move on to it after the
			// notice.
			RequestForUnlockLevelID requestData = edata.GetData<RequestForUnlockLevelID>();
			LevelID target = requestData.Target;
			// The level before the one unlocked is passed over without being completed.
			AnalyticsWrapper.LevelStatusSkippedAnalytics(new LevelID(target.levelIndex - 1, target.gameMode));
			bool autoProceedToUnlockedLevel = requestData.AutoProceed;
			LevelUnlockReward lReward = new LevelUnlockReward();
			lReward.Set(target);
			// The unlock is applied before the notice appears, not from its OK button.
			lReward.ActivateReward(null);

			UIMessagePanelView.ViewInfo vI = UIMessagePanelView.CreateNotifyMessageView(
				string.Empty,
				LocalisedText.GetInstance()["Unlocked"]
			);

			// With auto-proceed set, the panel does not restore the previous state, and its OK
			// button sends kLevelNext, which InitEvents maps to SetIdle.
			vI.DoNotSwitchToPreviousState = autoProceedToUnlockedLevel;

			vI.OkButtonAction = args => {
				if(autoProceedToUnlockedLevel) {
					Messenger.SendEvent(Events.kLevelNext);
				}
			};
					this.OnRewardRequest<LevelUnlockReward, LevelID>(new EventData(target), vI);
				
		});

		delayInvokeAction = levelUnlockAction;
		delayInvokeActionData = data;

		AudioListener.pause = true;
		AdvertisementWrapper.ShowRewardVideoAdvert(
			new Action<object>((object args) => {
				OnShowLoading(null);
				Invoke("DalayEventInvokeHandler", 0.5f);
			}), 
			new Action<object>( (object args) => {
				AudioListener.pause = false;
				if (string.IsNullOrEmpty(AdvertisementWrapper.LastErrorMessage)) {
					UIMessagePanelView.ViewInfo vI = UIMessagePanelView.CreateErrorMessageView(LocalisedText.GetInstance()["RewardVideoError"]);
					this.OnRewardRequest<LevelUnlockReward, LevelID>(new EventData(data.GetData<RequestForUnlockLevelID>().Target), vI);
				} else {
					UIMessagePanelView.ViewInfo vI = UIMessagePanelView.CreateErrorMessageView(
						AdvertisementWrapper.LastErrorMessage);
					this.OnRewardRequest<LevelUnlockReward, LevelID>(new EventData(data.GetData<RequestForUnlockLevelID>().Target), vI);
				}
		}));
	}

	/// <summary>
	/// Shows the MoreStars button again on every success and fail panel object that has the
	/// matching view; the star reward schedules this 60 seconds after hiding them.
	/// </summary>
	public void RestoreBonusStarButton() {
		GameObject[] currentPanels = GetPanel(UIPanelManager.UIPanels.kGameSuccessMenu);
		Array.ForEach(currentPanels, elem => {
			UISuccessResultView r = elem.GetComponent<UISuccessResultView>();
			if(r != null) {
				r.MoreStars.SetActive(true);
			}
		});
		
		currentPanels = GetPanel(UIPanelManager.UIPanels.kGameFailMenu);
		
		Array.ForEach(currentPanels, elem => {
			UIFailResultView r = elem.GetComponent<UIFailResultView>();
			if(r != null) {
				r.MoreStars.SetActive(true);
			}
			
		});
	}
	
	/// <summary>
	/// Same advert pattern as the extra ball: on success the parked action runs 2 seconds later.
	/// The notice's OK button adds PurchaseManager.StarRewardCount stars and refreshes the total.
	/// The MoreStars buttons on the success and fail panels are hidden, and RestoreBonusStarButton
	/// brings them back after 60 seconds.
	/// </summary>
	private void OnStarUnlockRequest(EventData data) {

		AudioListener.pause = true;
		AdvertisementWrapper.ShowRewardVideoAdvert(
			new Action<object>((object args) => {
				delayInvokeAction = delegate(EventData obj) {
					AudioListener.pause = false;
					AnalyticsWrapper.AdvertPlayAnalytics("ExtraStars");

					StarCurrencyReward reward = new StarCurrencyReward();
					reward.Set(data.GetData<int>());

					// The icon is the first image preset of the first message panel object.
					Sprite reward_icon = GetPanel(UIPanels.kMessagePanel)[0].GetComponent<UIMessagePanelView>().ImagePresets[0];
					UIMessagePanelView.ViewInfo vI = UIMessagePanelView.CreateNotifyMessageView(
						string.Format(LocalisedText.GetInstance()["StarsAddedContents"], PurchaseManager.StarRewardCount),
						LocalisedText.GetInstance()["StarsAdded"],
						reward_icon,
						Color.yellow
					);
					// Uses the serialized fields directly, so purchaseManager and scoreManager
					// must already be assigned, or found by their properties, before the button is
					// pressed.
					vI.OkButtonAction = eargs => {
						purchaseManager.starCurrency.AddAmount(purchaseManager.StarRewardCount);
						scoreManager.UpdateTotalStars();
					};
					this.OnRewardRequest<StarCurrencyReward, int>(data, vI);

					GameObject[] currentPanels = GetPanel(UIPanels.kGameSuccessMenu);
					Array.ForEach(currentPanels, elem => {
						UISuccessResultView r = elem.GetComponent<UISuccessResultView>();
						if(r != null) {
							r.MoreStars.SetActive(false);
						}
					});
					
					currentPanels = GetPanel(UIPanels.kGameFailMenu);
					
					Array.ForEach(currentPanels, elem => {
						UIFailResultView r = elem.GetComponent<UIFailResultView>();
						if(r != null) {
							r.MoreStars.SetActive(false);
						}
						
					});

					Invoke("RestoreBonusStarButton", 60);
				};
						
				Loading = true;
				Invoke("DalayEventInvokeHandler", 2.0f);
					
			}),
			new Action<object>(
				(args) => {
				AudioListener.pause = false;
				if (string.IsNullOrEmpty(AdvertisementWrapper.LastErrorMessage)) {
					UIMessagePanelView.ViewInfo vI = UIMessagePanelView.CreateErrorMessageView(LocalisedText.GetInstance()["RewardVideoError"]);
					this.OnRewardRequest<StarCurrencyReward, int>(data, vI);
					
				} else {
					UIMessagePanelView.ViewInfo vI = UIMessagePanelView.CreateErrorMessageView(
						AdvertisementWrapper.LastErrorMessage);
					this.OnRewardRequest<StarCurrencyReward, int>(data, vI);
				}
			}));
	}

	/// <summary>
	/// Attempts a purchase only when a product page exists and the chosen index differs from the
	/// selected one.
	/// </summary>
	private void OnTryProductUnlock(EventData data) {
		var opt = ProductManager.GetProductPageOptions();

		if (opt != null && opt.selectedProductIndex != data.GetData<int>()) {
			int selectionIndex = data.GetData<int>();
			TryUnlockAndSelect(selectionIndex, opt);
		} 
	}

	// Take note, this is the reward side of the product unlock
	private void OnProductUnlockRequest(EventData data) {
		// Do not do anything if the selected product is the same as the currently selected product.
		int selectionIndex = data.GetData<int>();

		var opt = ProductManager.GetProductPageOptions();
		
		if (opt != null && 
		    opt.selectedProductIndex != selectionIndex) {

			// Selecting the ball first raises kBallTypeSelect, which OnBallSelect uses to swap
			// every shop button's icon.
			Messenger.SendEvent(Events.kBallTypeSelect, new EventData(selectionIndex));
		
			int productId = selectionIndex;
			ProductUnlockReward reward = new ProductUnlockReward();
			reward.Set(productId);

			UIMessagePanelView.ViewInfo vI = UIMessagePanelView.CreateNotifyMessageView(
				string.Empty, LocalisedText.GetInstance()["ProductUnlocked"]
			);
			// The reward is activated by the notice's OK button, not here.
			vI.OkButtonAction = reward.ActivateReward;

			vI.PopupSound = GetPanel(UIPanels.kMessagePanel)[0].GetComponent<UIMessagePanelView>().AudioPresets[0];
			vI.PopupSoundDelay = 0.06f;

			// From the daily prize screen the notice returns to the main menu. From anywhere else,
			// OnShowMessagePanel overwrites stateToRestore with the state that is current when the
			// panel opens.
			if (StateMachine.CurrentStateID == StateID.kGameMenuDailyPrize) {
				vI.stateToRestore = StateID.kGameMenuMain;
				vI.DoNotSwitchToPreviousState = true;
				vI.SwitchToGivenState = true;
			} else {
				vI.stateToRestore = StateID.kFail;
				vI.DoNotSwitchToPreviousState = false;
				vI.SwitchToGivenState = false;
			}

			vI.Image = PotionaryGame.Get.ProductAssets[productId].sprite;
			vI.ImageColour = productUnlockMessageColour;

			this.OnRewardRequest<ProductUnlockReward, int>(data, vI);

		}
	}

	/// <summary>
	/// Builds one localised line per return code, in order. Codes without a case add nothing, and
	/// kNotEnoughProgress and kNotEnoughStars share the same text. Example: the codes
	/// kNotEnoughLevelsCompleted and kNotEnoughStars give two lines. The result is shown under the
	/// unlock-failed title.
	/// </summary>
	public void ShowInfoPanel(List<PurchaseManager.PurchaseReturnCode> rCodes) {
		LocalisedText local = LocalisedText.GetInstance();
		StringBuilder messageContent = new StringBuilder();

		for (int i = 0; i < rCodes.Count; i++) {
		  	switch(rCodes[i]) {
			case PurchaseManager.PurchaseReturnCode.kMysteryPrizeWheelOnly:
			 	messageContent.AppendLine(local["MysteryPrizeWheelOnly"]);
				break;
			case PurchaseManager.PurchaseReturnCode.kNotEnoughLevelsCompleted:
			 	messageContent.AppendLine(local["NotEnoughLevelsCompleted"]);
				break;
			case PurchaseManager.PurchaseReturnCode.kNotEnoughOfAny:
			 	messageContent.AppendLine(local["Unspecified"]);
				break;
			case PurchaseManager.PurchaseReturnCode.kNotEnoughProgress:
			 	messageContent.AppendLine(local["NotEnoughStars"]);
				break;
			case PurchaseManager.PurchaseReturnCode.kNotEnoughStars:
			 	messageContent.AppendLine(local["NotEnoughStars"]);
				break;
			case PurchaseManager.PurchaseReturnCode.kSuccess:
			 	messageContent.AppendLine(local["ProductUnlocked"]);
				break;
			}
		}

		UIMessagePanelView.ViewInfo vI = UIMessagePanelView.CreateNotifyMessageView(
			string.Empty,
			messageContent.ToString()
		);
		vI.Title = local["ProductUnlockFailedTitle"];
		Messenger.SendEvent(Events.kShowMessagePanel, new EventData(vI));
	}

	/// <summary>
	/// Needs the serialized scoreManager field; without it nothing happens. RequestPurchaseCode
	/// fills rCodes and returns a code, and Purchase with that code decides success. On success the
	/// star total refreshes and the unlock reward flow runs; otherwise the collected reasons are
	/// shown.
	/// </summary>
	public void TryUnlockAndSelect(int productSelectionIndex, ProductManager.ProductPageSettings opt) {
		ProductScriptableObject p = PotionaryGame.Get.ProductAssets[productSelectionIndex];

		if (p != null && scoreManager != null) {

			List<PurchaseManager.PurchaseReturnCode> rCodes = new List<PurchaseManager.PurchaseReturnCode>();

			int rCode = PurchaseManager.RequestPurchaseCode(p, out rCodes);

			if(PurchaseManager.Purchase(rCode)) {
				scoreManager.UpdateTotalStars();
				OnProductUnlockRequest(new EventData(productSelectionIndex));
			} else {
				ShowInfoPanel(rCodes);
			}
		}
	}

	#region Showing Panels
	private void OnLevelSelect(EventData data) {
		StateMachine.SetNextState(StateID.kGameMenuLevelSelect);
	}

	private void OnDailyPrize(EventData data) {
		StateMachine.SetNextState(StateID.kGameMenuDailyPrize);
	}
	
	private void OnShopRequest(EventData data) {
		// The current state is read before it changes, so the shop knows where to return. It
		// replaces a shop origin still stored from an open that never closed.
		StateID returnID = StateMachine.CurrentStateID;
		StateMachine.SetNextState(StateID.kGameMenuShop);
		customOriginStates[UIPanels.kGameShopPanel] = returnID;
	}
	#endregion

	private void OnRewardAdvertSucceeded(EventData data) {
	}
	
	/// <summary>
	/// Shows a fixed error string through the message panel.
	/// </summary>
	private void OnRewardAdvertFailed(EventData data) {
		Messenger.SendEvent(Events.kShowMessagePanel, new EventData(UIMessagePanelView.CreateErrorMessageView("error")));
	}

	/// <summary>
	/// Plays the rewind effect on the in-game view of the first in-game panel object.
	/// </summary>
	private void OnRollback(EventData data) {
		UIIngameView ingameUIRef = GetPanel(UIPanels.kInGameMenu)[0].GetComponent<UIIngameView>();
		ingameUIRef.TriggerRewindEffect();
	}

	/// <summary>
	/// Hands the launcher's LaunchBall to the in-game view. A null launcher, an empty panel array
	/// or a null first object is ignored.
	/// </summary>
	public void RegisterBallLauncher(BallLauncher ballLauncher) {
		if (ballLauncher != null) {
			GameObject[] gameUiArr = GetPanel(UIPanels.kInGameMenu);
			if (gameUiArr.Length > 0 && gameUiArr[0] != null) {
				UIIngameView ingameUIRef = gameUiArr[0].GetComponent<UIIngameView>();
				ingameUIRef.RegisterLaunchAction(ballLauncher.LaunchBall);
			}
		}
	}

	/// <summary>
	/// Same origin bookkeeping as OnShopRequest, stored under the IAP panel for OnShopClose.
	/// </summary>
	private void OnIAPShopRequest(EventData data) {
		StateID returnID = StateMachine.CurrentStateID;
		StateMachine.SetNextState(StateID.kGameMenuIAP);
		customOriginStates[UIPanels.kIAPPanel] = returnID;
	}

	/// <summary>
	/// While a message panel is already showing, a new request is dropped entirely, so the restore
	/// target set at the first show stays. Otherwise, when DoNotSwitchToPreviousState is false, the
	/// state current before the switch is written into the view info and becomes the restore
	/// target. When it is true, the view info's own stateToRestore is used. The flags are copied to
	/// the panel state, and every message panel object receives the view info.
	/// </summary>
	private void OnShowMessagePanel(EventData data) {
		var currentState = StateMachine.CurrentStateID;
		if (currentState == StateID.kGameMenuMessagePanel) {
			// break off from further calls to this action, but keep current state at the show time, since it is restored AFTER MessagePanel Closes
			return;
		}
		// After this call, GetNextState returns the message panel state object, which is
		// configured below.
		StateMachine.SetNextState(StateID.kGameMenuMessagePanel, false);
		UIMessagePanelView.ViewInfo vInfo = data.GetData<UIMessagePanelView.ViewInfo>();
		GameStateMenuMessagePanel s = StateMachine.GetNextState() as GameStateMenuMessagePanel;
		if (!vInfo.DoNotSwitchToPreviousState) {
			s.StateToRestoreAfterHide = (vInfo.stateToRestore = currentState);
		} else {
			if (vInfo.SwitchToGivenState) {
				s.StateToRestoreAfterHide = vInfo.stateToRestore;
			}
		}

		if (vInfo != null) {
			s.DoNotRestorePreviousState = vInfo.DoNotSwitchToPreviousState;
			// This assignment runs last, so the restore target always ends up as
			// vInfo.stateToRestore; the branches above only decide that value.
			s.StateToRestoreAfterHide = vInfo.stateToRestore;
			s.SwitchToGivenState = vInfo.SwitchToGivenState;

			GameObject[] currentPanels = GetPanel(UIPanelManager.UIPanels.kMessagePanel);
			Array.ForEach(currentPanels, elem => elem.GetComponent<UIMessagePanelView>().SetViewInfo(
				data.GetData<UIMessagePanelView.ViewInfo>()
				));
		}
	}

	private void OnShowProductUnlockedPanel(EventData data) {
		UIMessagePanelView.ViewInfo vInfo = UIMessagePanelView.CreateNotifyMessageView(
			string.Empty, "[Obsoleted]Product Unlocked!"
		);
		EventData ddata = new EventData(data.GetData<int>());
		OnShowMessagePanel(ddata);
	}

	/// <summary>
	/// Moves to the state carried by the event. It uses the stateMachine field, which the
	/// StateMachine property has already filled by the time Init has run.
	/// </summary>
	private void OnMessagePanelHidden(EventData data) {
		if (data != null) {
			StateID sid = data.GetData<StateID>();
			stateMachine.SetNextState(sid);
		}
	}

	/// <summary>
	/// Scales the drag threshold to screen density: round(dpi / referenceDPI × referencePixelDrag),
	/// clamped to 0..pixelDragLimit. With the defaults, 150 dpi gives 12 and 200 dpi gives 16,
	/// while 400 dpi gives 32 and is clamped to 16. Unity reports a dpi of 0 when it cannot tell,
	/// which yields 0.
	/// </summary>
	private void SetupCustomDragThreshold() {
		if(eventSystem == null) {
			eventSystem = FindObjectOfType<EventSystem>();
		}
		
		if(eventSystem != null) {
			int customPixelDrag = Mathf.Clamp(
				Mathf.RoundToInt(Screen.dpi / referenceDPI * referencePixelDrag),
				0,
				pixelDragLimit);

			eventSystem.pixelDragThreshold = customPixelDrag;
		}
	}

    /// <summary>
    /// Replaces the loading text only when the event carries a non-empty string; otherwise the
    /// panel keeps its previous text.
    /// </summary>
    private void OnShowLoading(EventData data) {
        GameObject[] currentPanels = GetPanel(UIPanelManager.UIPanels.kLoading);
		
		string loadingMessage = string.Empty;
		
		if (data != null) {
			loadingMessage = data.GetData<string>();
		}
		if (!string.IsNullOrEmpty(loadingMessage)) {
			Array.ForEach(currentPanels, elem => elem.GetComponent<UILoadingView>().Message.text = loadingMessage);
		}
		
		SetPanelActive(currentPanels, true);
    }

    private void OnHideLoading(EventData data) {
        GameObject[] currentPanels = GetPanel(UIPanelManager.UIPanels.kLoading);
        SetPanelActive(currentPanels, false);
    }	
	#region UI Updates

	/// <summary>
	/// Stops power-up and daily-prize effects, turns off shop effects, and sets the refill flag to
	/// false, so a later power-up update restarts effects if needed. CancelInvoke with no arguments
	/// cancels every pending Invoke on this component, including the once-a-second updaters, the
	/// rate-us retry, a pending delayed reward handler and the success-menu delay.
	/// </summary>
	public void DisableButtonEffects() {
		for (int i = 0; i < powerUpChargeButtons.Count; i++) {
			if (powerUpChargeButtons[i] != null) {
				powerUpChargeButtons[i].StopFlash();
			}
			
			isRefillAvailable = false;
		}
		
		for (int i = 0; i < dailyPrizeButtons.Count; i++) {
			if (dailyPrizeButtons[i] != null) {
				BackgroundEffect back = dailyPrizeButtons[i].GetComponent<BackgroundEffect>();
				if (back != null) {
					back.StopFlash();
					back.StopRays();
				}
			}
		}
		
		UpdateShopButton(false);
		
		CancelInvoke();
	}

	/// <summary>
	/// When unassigned, it is found in the scene on first use in SetupCustomDragThreshold.
	/// </summary>
	[Header("")]
	[Header("")]
	[Header("Custom Drag Threshold Options (needed for Android)")]
	[Header("")]
	private UnityEngine.EventSystems.EventSystem eventSystem;

	/// <summary>
	/// Reference values for the drag threshold formula: a screen at referenceDPI gets
	/// referencePixelDrag pixels.
	/// </summary>
	[SerializeField]
	private int referenceDPI = 100;

	[SerializeField]
	private float referencePixelDrag = 8f;

	[SerializeField]
	private int pixelDragLimit = 16;

	/// <summary>
	/// Stops flash and rays on the power-up buttons without touching isRefillAvailable.
	/// </summary>
	public void ResetPowerUpChargeButton() {
		for (int i = 0; i < powerUpChargeButtons.Count; i++) {
			if (powerUpChargeButtons[i] != null) {
				BackgroundEffect back = powerUpChargeButtons[i].GetComponent<BackgroundEffect>();
				if (back != null) {
					back.StopFlash();
					back.StopRays();
				}
			}
		}
	}
	
	/// <summary>
	/// The last effect state applied to the power-up buttons. Effects only change when the newly
	/// computed state differs from it.
	/// </summary>
	bool isRefillAvailable;


	/// <summary>
	/// Effects run while not all power-ups are ready. Example: with one power-up recharging,
	/// abilityOn is true. If the flag was false, the effects start and the flag becomes true, and
	/// later checks leave them alone until everything is ready. Reschedules itself every second.
	/// </summary>
	public void UpdatePowerUpChargeButton() {
		bool abilityOn = !PotionaryGame.IsAllPowerUpReady();
		if (isRefillAvailable != abilityOn) {
			if (abilityOn) {
				for (int i = 0; i < powerUpChargeButtons.Count; i++) {
					if (powerUpChargeButtons[i] != null) {
						BackgroundEffect back = powerUpChargeButtons[i].GetComponent<BackgroundEffect>();
						if (back != null) {
							back.StartFlashIfNotFlashing();
							back.StartRaysIfNotRaying();
						}
					}
				}
			} else {
				for (int i = 0; i < powerUpChargeButtons.Count; i++) {
					if (powerUpChargeButtons[i] != null) {
						BackgroundEffect back = powerUpChargeButtons[i].GetComponent<BackgroundEffect>();
						if (back != null) {
							back.StopFlash();
							back.StopRays();
						}
					}
				}
			}
			isRefillAvailable = abilityOn;
		}
		
		Invoke("UpdatePowerUpChargeButton", 1.0f);
	}
	
	/// <summary>
	/// Checks every second whether the daily prize is ready. Ready buttons wiggle and flash, and
	/// the Wiggler is searched in children, inactive ones included. When not ready, they stop. The
	/// wiggle only starts or stops when its current state differs.
	/// </summary>
	public void UpdateDailyPrizeButton() {
		for (int i = 0; i < dailyPrizeButtons.Count; i++) {
			if (dailyPrizeButtons[i] != null) {
				if (PotionaryGame.IsDailyPrizeReady()) {
					if(dailyPrizeButtons[i] != null) {
						Wiggler w = dailyPrizeButtons[i].GetComponentInChildren<Wiggler>(true);
						if(!w.IsWiggling()) {
							w.StartWiggle();
						}
					}

					if (dailyPrizeButtons[i] != null) {
						BackgroundEffect back = dailyPrizeButtons[i].GetComponent<BackgroundEffect>();
						if (back != null) {
							back.StartFlashIfNotFlashing();
							back.StartRaysIfNotRaying();
						}
					}

				} else {
					if(dailyPrizeButtons[i] != null) {
						Wiggler w = dailyPrizeButtons[i].GetComponentInChildren<Wiggler>(true);
						if(w.IsWiggling()) {
							w.StopWiggle();
						}
					}

					if (dailyPrizeButtons[i] != null) {
						BackgroundEffect back = dailyPrizeButtons[i];
						if (back != null) {
							back.StopFlash();
							back.StopRays();
						}
					}
				}
			}
		}
		
		Invoke("UpdateDailyPrizeButton", 1.0f);
	}
	/// <summary>
	/// Same effect switching as UpdateShopButtons, and called with false by DisableButtonEffects.
	/// </summary>
	public void UpdateShopButton(bool flash) {
		for (int i = 0; i < shopButtons.Count; i++) {
			if (shopButtons[i] != null) {
				if (flash) {
					if (shopButtons[i] != null) {
						BackgroundEffect back = shopButtons[i];
						if (back != null) {
							back.StartFlashIfNotFlashing();
							back.StartRaysIfNotRaying();
						}
					}
				} else {
					if (shopButtons[i] != null) {
						BackgroundEffect back = shopButtons[i];
						if (back != null) {
							back.StopFlash();
							back.StopRays();
						}
					}
				}
			}
		}
	}
	#endregion
	
	#region Permanent Features

	// Rate us Prompt
	private void OnAskRateApp(EventData data) {
		// Logs the prompt, then asks through a confirm panel. Yes saves the rate-us flag and opens
		// the store link from the localised text.
		AnalyticsWrapper.ButtonTouchRateApp();

		UIMessagePanelView.ViewInfo viewInfo = 
			UIMessagePanelView.CreateConfirmMessageView(LocalisedText.GetInstance()["AskRateUs"]);

		viewInfo.YesButtonAction = args => {
			Storage.Save(Constants.StorageKeys.kRateUsFlag, true);

			LocalisedText l = LocalisedText.GetInstance();
			string url = string.Empty;

			url = l["GooglePlayStoreLink"];
			Application.OpenURL(url);
		};
		
		Messenger.SendEvent(Events.kShowMessagePanel, new EventData(viewInfo));
	}

	private Texture2D primaryAppIcon;
	/// <summary>
	/// Builds a share text from the last played level, writes the app icon to a PNG in persistent
	/// storage, and passes the text, file path and store link to the native share call. Levels are
	/// preloaded first when they have not been.
	/// </summary>
	private void OnShowShare(EventData data) {
		AnalyticsWrapper.ButtonTouchShare();
		
		if (!LevelManager.IsPreloaded) {
			LevelManager.PreloadAllLevelSaveWith(PotionaryGame.Get.LevelAssets);
		}

		int bonusStar = ScoreManager.AccumulatedScore;

		int base35LastResult = 0;
		LevelID? lastLevel = null;

		if (Storage.Exist(Constants.StorageKeys.kLastPlayResult)) {
			base35LastResult = (int) Storage.Load(Constants.StorageKeys.kLastPlayResult);
		}

		if (Storage.Exist(Constants.StorageKeys.kLastPlayedLevel)) {
			lastLevel = (LevelID)Storage.Load(Constants.StorageKeys.kLastPlayedLevel);
		}
		int highscore = 0;
		// The best score is looked up only when a last level is stored; otherwise it stays 0.
		if(lastLevel != null) {
			highscore = ScoreManager.GetBestScoreOf(lastLevel.Value.levelIndex);
		}

		LocalisedText l = LocalisedText.GetInstance();
		string shareText = string.Empty;
		string url = string.Empty;
		url = l["GooglePlayStoreLink"];
		
		// Loaded from Resources once and cached. EncodeToPNG below needs the texture to exist and
		// be readable.
		if (primaryAppIcon == null) {
			primaryAppIcon = Resources.Load("primary_appicon") as Texture2D;
		}


			// Template choice: with no last level, Share1 is used. A positive stored result uses
			// Share2 with mode, shown level number and best score; otherwise Share3 is used.
			// Endless mode replaces either with Share4. Example: levelIndex 4 is shown as level 5.
			if(lastLevel == null) {
				shareText = string.Format(l["Share1"], string.Empty);
			} else {
				if(base35LastResult > 0) {
					shareText = 
						string.Format(l["Share2"], lastLevel.Value.gameMode, lastLevel.Value.levelIndex + 1, highscore, string.Empty);
				} else {
					shareText =
						string.Format(l["Share3"], lastLevel.Value.gameMode, lastLevel.Value.levelIndex + 1, string.Empty);
				}
				
				if (lastLevel.Value.gameMode == "Endless") {
					shareText = 
						string.Format(l["Share4"], highscore, string.Empty);
				}
			}


			// Any existing icon file is deleted and written again on each share.
			string savedIcon = string.Format("{0}/colorfillioicon.png", Application.persistentDataPath);

			if (File.Exists(savedIcon)) {
				File.Delete(savedIcon);
			}

			byte[] pngData = primaryAppIcon.EncodeToPNG();

			using (BinaryWriter bWriter = new BinaryWriter(File.Open(savedIcon, FileMode.Create)))
			{
				bWriter.Write(pngData);
				bWriter.Flush();
			}

			NativeShare ns = NativeShare.GetInstance();
			ns.Share(
				shareText,
				savedIcon,
				url,
				string.Empty
				);
	}

	private void OnSettingsOpen(EventData data) {
		StateMachine.SetNextState(StateID.kGameMenuSettings);
	}

	/// <summary>
	/// Same origin bookkeeping as OnShopRequest, stored under the powerups panel.
	/// </summary>
	private void OnPowerupOpen(EventData data) {

		StateID returnID = StateMachine.CurrentStateID;
		StateMachine.SetNextState(StateID.kGameMenuPowerup);
		customOriginStates[UIPanels.kPowerups] = returnID;

		return;
	}
	
	/// <summary>
	/// Shows the platform leaderboard only for an authenticated local user; otherwise it shows the
	/// connection error.
	/// </summary>
	private void OnLeaderboardOpen(EventData data) {
		if(Social.localUser.authenticated) {
			Social.ShowLeaderboardUI();
		} else {
			Messenger.SendEvent(
				Events.kShowMessagePanel, 
				new EventData(UIMessagePanelView.CreateErrorMessageView(LocalisedText.GetInstance()["NeedInternetConnection"])));
		}
	}

	private void OnToggleNotifications(EventData data) {
		bool isOpted = data.GetData<bool>();
	}

	/// <summary>
	/// Sets the main camera's background to the colour carried by the event.
	/// </summary>
	private void OnChangeBackgoundColour(EventData data) {
		Color newBG = data.GetData<Color>();
		Camera.main.backgroundColor = newBG;
	}

	/// <summary>
	/// Without an initialised IAP module, only an error is shown. Otherwise the notice is shown
	/// first; then the banner advert is hidden if adverts were removed, and all levels unlock if
	/// either of the two listed products was bought.
	/// </summary>
	private void OnRestoreIAP(EventData data) {
		LocalisedText l = LocalisedText.GetInstance();

		com.fennenix.components.iap.UnityIAPModule iap = com.fennenix.components.iap.UnityIAPModule.GetInstance();
		if(!iap.IsInited) {
			Messenger.SendEvent(Events.kShowMessagePanel, new EventData(UIMessagePanelView.CreateErrorMessageView(l["NeedInternetConnection"])));
		} else {
			Messenger.SendEvent(Events.kShowMessagePanel, new EventData(UIMessagePanelView.CreateNotifyMessageView(string.Empty, l["IAPTryRestoreOk"])));
			if(iap.HasAdvertRemoved()) {
				AdvertisementWrapper.HideBannderAdvert();
			}
			
			if(iap.AlreadyPurchased("com.fennenix.colorfill.io.unlocklevels") || 
			   iap.AlreadyPurchased("com.fennenix.colorfill.io.holidaypack")) {
				LevelManager.UnlockAllLevels();
			}
		}
	}
	#endregion

	/// <summary>
	/// Leaves the interstitial state only when it is current and the event carries data.
	/// </summary>
	private void OnProductUnlockTryApply(EventData data) {

		if (data != null && StateMachine.IsInState(StateID.kGameMenuInterstitial)) {
			StateMachine.SetPreviousState();
		}
	}
	
	/// <summary>
	/// A null sprite is ignored, so the buttons keep their current image.
	/// </summary>
	private void SetAllBallShopIconsTo(Sprite spr) {
		if(spr == null) {
			return;
		}

		for (int i = 0; i < shopButtons.Count; i++) {
			if (shopButtons[i] != null) {
				shopButtons[i].SetMainImage(spr);
			}
		}
	}

	[SerializeField]
	private Color productUnlockMessageColour = Color.black;

	/// <summary>
	/// Uses the event's int as an index into the product assets; null data is ignored.
	/// </summary>
	private void OnBallSelect(EventData data) {
		if(data == null) {
			return;
		}
		
		SetAllBallShopIconsTo(PotionaryGame.Get.ProductAssets[data.GetData<int>()].sprite);
		
	}

	/// <summary>
	/// Builds the map on the first event, then runs the mapped handler. Events with no entry do
	/// nothing here.
	/// </summary>
	public void OnIncomingEvent(Events eventID, EventData data) {
		InitEvents();

		Action<EventData> actionToCall = null;
		
		if (eventActions.TryGetValue(eventID, out actionToCall)) {
			actionToCall.Invoke(data);
		}
	}

	/// <summary>
	/// Fills the map only while it is empty, so it is built once per instance. The reset,
	/// ball-launched, funnel-hit, level try-apply and power-up try-apply events, and any events not
	/// listed, get no entry.
	/// </summary>
	void InitEvents() {
		if(eventActions == null) {
			eventActions = new Dictionary<Events, Action<EventData>>();
		}

		if(eventActions.Count > 0) return;

		for (int i = 0; i < Helper.ToInt(Events.kCount); i++) {
			if (eventActions.ContainsKey((Events)i)) continue;

			switch((Events)i) {
				case Events.kGamePause:
					eventActions.Add((Events)i, SetPause);
				break;
				case Events.kGameResume:
					eventActions.Add((Events)i, SetUnPause);
				break;
				case Events.kLevelSelect:
					eventActions.Add((Events)i, OnLevelSelect);
				break;
				case Events.kLevelNext:
					// Several events share handlers: kLevelNext, kMenuCancel and kGameRetry go to
					// SetIdle, and kAppLoaded and kLevelUnloaded both run Init again.
					eventActions.Add((Events)i, SetIdle);
				break;
				case Events.kAppLoaded:
					eventActions.Add((Events)i, SetAppLoaded);
				break;
				case Events.kLevelUnloaded:
					eventActions.Add((Events)i, SetAppLoaded);
				break;
				case Events.kLevelStarted:
					eventActions.Add((Events)i, SetUnPause);
				break;
				case Events.kGameStart:
					eventActions.Add((Events)i, SetIdleFade);
				break;
				case Events.kGameWin:
					eventActions.Add((Events)i, SetWin);
				break;
				case Events.kGameLose:
					eventActions.Add((Events)i, SetFail);
				break;
				case Events.kGameCancel:
					eventActions.Add((Events)i, SetIdleFade);
				break;
				case Events.kMenuCancel:
					eventActions.Add((Events)i, SetIdle);
				break;
				case Events.kMenuCancelReturn:
					// kMenuCancelReturn is the close path that goes back to a stored origin state.
					eventActions.Add((Events)i, OnShopClose);
				break;
				case Events.kGameRetry:
					eventActions.Add((Events)i, SetIdle);
				break;
				case Events.kGameReset:
				break;
				case Events.kBallLaunched:
				break;
				case Events.kAboutToLaunch:
					eventActions.Add((Events)i, SetAboutToLaunch);
				break;
				case Events.kFunnelHit:
				break;
				case Events.kFunnelHitSuccess:
				break;
				case Events.kRequestPowerUp:
					eventActions.Add((Events)i, OnPowerUpRequest);
				break;
				case Events.kRequestLevelUnlock:
					eventActions.Add((Events)i, OnLevelUnlockRequest);
				break;
				case Events.kTryProductUnlock:
				eventActions.Add((Events)i, OnTryProductUnlock);
				break;
				case Events.kRequestProductUnlock:
					eventActions.Add((Events)i, OnProductUnlockRequest);
				break;
				case Events.kStarsRequest:
					eventActions.Add((Events)i, OnStarUnlockRequest);
				break;
				case Events.kLevelUnlockTryApply:
				break;
				case Events.kProductUnlockTryApply:
					eventActions.Add((Events)i, OnProductUnlockTryApply);
				break;
				case Events.kPowerUpTryApply:
				break;
				case Events.kInterstitialSuccess:
					eventActions.Add((Events)i, OnRewardAdvertSucceeded);
				break;
				case Events.kInterstitialFail:
					eventActions.Add((Events)i, OnRewardAdvertFailed);
				break;
				case Events.kShop:
					eventActions.Add((Events)i, OnShopRequest);
				break;
				case Events.kHelpRequested:
					eventActions.Add((Events)i, ActivateHelp);
				break;
				case Events.kGameTryLose:
					eventActions.Add((Events)i, Query);
				break;
				case Events.kBallTypeSelect:
					eventActions.Add((Events)i, OnBallSelect);
				break;
				case Events.kRollBack:
					eventActions.Add((Events)i, OnRollback);
				break;
				case Events.kIAPShopOpen:
					eventActions.Add((Events)i, OnIAPShopRequest);
				break;
				case Events.kShowMessagePanel:
					eventActions.Add((Events)i, OnShowMessagePanel);
				break;
				case Events.kMessagePanelHidden:
					eventActions.Add((Events)i, OnMessagePanelHidden);
				break;
				case Events.kShowLoading:
					eventActions.Add((Events)i, OnShowLoading);
					break;
				case Events.kHideLoading:
					eventActions.Add((Events)i, OnHideLoading);
					break;
				case Events.kDailyPrize:
					eventActions.Add((Events)i, OnDailyPrize);
					break;
				case Events.kAskRateApp:
					eventActions.Add((Events)i, OnAskRateApp);
					break;
				case Events.kShowShare:
					eventActions.Add((Events)i, OnShowShare);
					break;
				case Events.kSettingsOpen:
					eventActions.Add((Events)i, OnSettingsOpen);
					break;
				case Events.kLeaderboardOpen:
					eventActions.Add((Events)i, OnLeaderboardOpen);
					break;
				case Events.kToggleNotifications:
					eventActions.Add((Events)i, OnToggleNotifications);
					break;
				case Events.kChangeBackgroundColour:
					eventActions.Add((Events)i, OnChangeBackgoundColour);
				break;
				case Events.kRestoreIAP:
					eventActions.Add((Events)i, OnRestoreIAP);
				break;
				case Events.kPowerupOpen:
					eventActions.Add((Events)i, OnPowerupOpen);
					break;
			}
		}
	}

	#region Event Sender from UI
	/// <summary>
	/// Maps a name through the event dictionary. An unknown name gives kCount, which InitEvents
	/// never maps.
	/// </summary>
	public static Events ParseSendEvent(string eventString) {
		Events outEvent;
		if (GetEnum.eventsDictonary.TryGetValue(eventString, out outEvent)) {
			return outEvent;
		}

		return Events.kCount;
	}

	/// <summary>
	/// Always attaches 0 as data, so the event is never sent bare.
	/// </summary>
	public void UIPanelParseSendEvent(string eventString) {
		UIPanelSendEvent(ParseSendEvent(eventString), 0);
	}

	public void UIPanelParseSendEventData(string eventString, int data) {
		UIPanelSendEvent(ParseSendEvent(eventString), data);
	}

	/// <summary>
	/// A value of -1 means no data, and the event is sent bare; any other value, 0 included, is
	/// wrapped in EventData.
	/// </summary>
	public void UIPanelSendEvent(Events eventID, int data = -1) {
		if (data == -1) {
			Messenger.SendEvent(eventID);
		} else {
			Messenger.SendEvent(eventID, new EventData(data));
		}
	}
	#endregion
}
