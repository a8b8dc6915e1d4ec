using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// This class takes the data of a ball path,
/// compares them to business rules, and sends out
/// message accordingly.
/// </summary>
[Serializable]
public class GamePlayConditionManager :  IEventListener{

	MessageManager messageManager;
	ScoreManager scoreManager;

	[SerializeField]
	Dictionary<Constants.BallRecordEvents, int> ballRecord = new Dictionary<Constants.BallRecordEvents, int>();

	/// <summary>
	/// A dictionary of lambdas. 
	/// When an event is passed to OnIncomingEvent,
	/// the lambda associated with that event in this dictionary 
	/// is called.
	/// </summary>
	Dictionary<Events, Action<BallHistory>> methods;

	public GamePlayConditionManager (MessageManager messageManager, ScoreManager scoreManager)
	{
		methods = new Dictionary<Events, Action<BallHistory>>();
		this.messageManager = messageManager;
		this.scoreManager = scoreManager;
		
		// Listeners are registered here and only removed in the finalizer, so an instance keeps
		// receiving events until it is collected.
		Messenger.AddListener(this, Events.kFunnelHitSuccess);
		methods.Add(Events.kFunnelHitSuccess, TestSuccessOutcome);

		Messenger.AddListener(this, Events.kFunnelHitFail);
		methods.Add(Events.kFunnelHitFail,TestFailOutcome);
	}

	/// <summary>
	/// Events with null data are dropped, so no outcome is judged and the score manager is not told
	/// about the shot.
	/// </summary>
	public void OnIncomingEvent (Events eventID, EventData data){
		if (data != null) {
			TestForCondition (eventID, data);
		}
	}

	/// <summary>
	///	A condition for obtaining Points.
	///	A successful swish 
	///	is when a player gets a 
	///	successful hit without touching
	///	the blocker or the funnel wall.
	/// </summary>
	/// <returns><c>true</c>, if for swish public was tested, <c>false</c> otherwise.</returns>
	/// <param name="history">History.</param>
	public static bool TestForSwishPublic(BallHistory history){

		if (history == null) {
			return  false;
		}

		// A swish needs at least one success and zero blocker or funnel wall contacts; any single
		// touch of either disqualifies it.
		bool success = history.GetCondition(Constants.BallRecordEvents.kSuccess) > 0;
		bool notHitBlocker = history.GetCondition (Constants.BallRecordEvents.kHitBlocker) <= 0;
		bool notHitFunnelWall = history.GetCondition(Constants.BallRecordEvents.kHitFunnelWall) <= 0;

		return  success && notHitBlocker && notHitFunnelWall;
	}

	public static bool TestForPassThroughBlocker(BallHistory history){
		if (history == null) {
			return false;
		}

		bool success = history.GetCondition(Constants.BallRecordEvents.kSuccess) > 0;
		bool passThrough = history.GetCondition(Constants.BallRecordEvents.kPassedThroughBlocker) > 0;

		return success && passThrough;
	}

	/// <summary>
	/// A condition for obtaining Star. 
	/// An interesting path is when a ball 
	/// overall bounce off something 5 or more times, and still get a 
	/// successful hit.
	/// </summary>
	/// <returns><c>true</c>, if for interest public was tested, <c>false</c> otherwise.</returns>
	/// <param name="history">History.</param>
	public static bool TestForLuck(BallHistory history){
		if (history == null) {
			return false;
		}

		int success = history.GetCondition(Constants.BallRecordEvents.kSuccess);

		// Lucky case
		if (success > 0) {	

			// Only blocker and funnel wall contacts count; at least 5 in total, e.g. 3 blocker
			// hits plus 2 wall hits, makes a lucky shot.
			int totalDeflect =  GetTotalBounceCount(history);
			
			if (totalDeflect > 4){	
				return true;
			}
		}

		return  false;
	}

	public static int GetTotalBounceCount(BallHistory history){
		if (history == null) {
			return 0;
		}

		int hitBlocker = history.GetCondition (Constants.BallRecordEvents.kHitBlocker);
		int hitFunnel = history.GetCondition (Constants.BallRecordEvents.kHitFunnelWall);
		return  hitBlocker + hitFunnel;
	}

	private void TestSuccessOutcome(BallHistory history){
		if (history == null) {
			return;
		}

		// Set when any of the swish, lucky or pass-through popups is shown, so the plain score
		// popup appears only when none of them did.
		bool extraCondition = false;

		// Swish, lucky and pass-through are tested independently, so one shot can raise several
		// popups in this order.
		if (TestForSwishPublic (history)) {
			string totalswish = string.Format ("\n+{0}",scoreManager.GetSwishScore ());

			messageManager.DisplayMainPopup (Constants.UIMessages.kSwish, totalswish, history.LastColourType);
			Messenger.SendEvent(Events.kSpecialHitSuccess, null);
			extraCondition =  true;
		} else {
			Messenger.SendEvent(Events.kNormalHitSuccess, null);
		}

		if (TestForLuck (history)) {
			messageManager.DisplayMainPopup (Constants.UIMessages.kLucky, null, history.LastColourType);
			extraCondition = true;
		}

		if (TestForPassThroughBlocker (history)) {
			string totalPassThrough = string.Format ("\n+{0}",scoreManager.GetPassThroughScore());

			messageManager.DisplayMainPopup(Constants.UIMessages.kPassThrough, totalPassThrough, history.LastColourType);
			extraCondition = true;
		}

		if (!extraCondition) {
			string defaulScore = string.Format("+{0}",scoreManager.GetDefaultScore().ToString ());
			messageManager.DisplayMessage2 (defaulScore, Constants.UIMessageBehaviours.kGamePopup, MessageQueue.UIMessageSizes.kNormal, history.LastColourType);
		}

		// The score manager is reported to after the messages are shown; messageManager is used
		// above without a null check, so only this call is guarded.
		if (scoreManager != null) {
			scoreManager.OnHitSuccess (history);
		}
	}

	void TestForCondition(Events eventID,EventData data){

		Action<BallHistory> action = null;

		// Only event IDs registered in the constructor have a handler; any other event is ignored.
		if (methods.TryGetValue (eventID, out action)) {

			// The payload must hold a BallHistory; the handlers return early when it comes back
			// null.
			BallHistory history = data.GetData<BallHistory>();
			action(history);
		}
	}

	private void TestFailOutcome(BallHistory history){
		if (history == null) {
			return;
		}

		// Lose condition
		if (history.GetCondition (Constants.BallRecordEvents.kSuccess) <= 0) {

			// Blocked all on its own
			if (history.GetCondition (Constants.BallRecordEvents.kHitBlocker) > 0) {
				// Counts as blocked only when the ball never entered the funnel and did not hit
				// the funnel wall before the blocker.
				if (history.GetCondition (Constants.BallRecordEvents.kEnteredFunnel) <= 0 && !history.ConditionExistsBeforeCondition (Constants.BallRecordEvents.kHitFunnelWall, Constants.BallRecordEvents.kHitBlocker)) {

					GamePlayStatistics.GetInstance ().ChallengeModeLifetime.BallRejected++;

					messageManager.DisplayMessage (Constants.UIMessages.kBlocked, Constants.UIMessageBehaviours.kGamePopup, MessageQueue.UIMessageSizes.kDouble, null, history.LastColourType);
				}
			
			}

			// Ball was bouncing around on its own for no reason
			if (history.GetCondition (Constants.BallRecordEvents.kEnteredFunnel) > 3) {
				messageManager.DisplayMessage (Constants.UIMessages.kInOut, Constants.UIMessageBehaviours.kGamePopup, MessageQueue.UIMessageSizes.kDouble, null, history.LastColourType);
			}
			// Ball got inside a little, but got out anyways, from the wall
			else if (history.GetCondition (Constants.BallRecordEvents.kHitBlocker) == 0
				&& history.GetCondition (Constants.BallRecordEvents.kEnteredFunnel) > 0 
				&& !history.ConditionExistsBeforeCondition (Constants.BallRecordEvents.kHitFunnelWall, Constants.BallRecordEvents.kHitBlocker)
				&& history.GetCondition (Constants.BallRecordEvents.kHitFunnelWall) > 3) {

				messageManager.DisplayMessage (Constants.UIMessages.kInOut, Constants.UIMessageBehaviours.kGamePopup, MessageQueue.UIMessageSizes.kDouble, null, history.LastColourType);
			}
		}

		// The fail report reaches the score manager even when the history held a success.
		if (scoreManager != null) {
			scoreManager.OnHitFail (history);
		}
	}

	~GamePlayConditionManager (){
		Messenger.RemoveListener (this);
	}
}
