/*
 * A power-up button that broadcasts its PowerUpID to each configured event, plays the button-press
 * event, and logs an analytics event for the power-up types it recognises.
 */
using UnityEngine;

public class UIPowerButton : EventTriggerButton {

    [SerializeField] protected PowerUpID dataToSend;

	public PowerUpID DataToSend
	{
        set { dataToSend = value; }
	}

    protected override void Send(UnityEngine.EventSystems.BaseEventData data)
    {
		for (int i = 0; i < eventsToSend.Length; i++)
		{
		    Messenger.SendEvent(eventsToSend[i], new EventData(dataToSend));
		}
        Messenger.SendEvent(Events.kButtonPress, null);
        if (dataToSend == PowerUpID.kExtraBall) {
            AnalyticsWrapper.ButtonTouchExtraBalls();
        }
        if (dataToSend == PowerUpID.kExtraStars) {
            // Using extra stars also sets the game's bonus-star flag to -1.
            PotionaryGame.Get.BonusStarTriedFlag = -1;
            AnalyticsWrapper.ButtonTouchExtraStars();
        }
        if (dataToSend == PowerUpID.kJokerBall) {
            AnalyticsWrapper.ButtonTouchJokerBall();
        }
        if (dataToSend == PowerUpID.kRollBack) {
            AnalyticsWrapper.ButtonTouchRollback();
        }
	}
	/// <summary>
	/// Lets code trigger the button; Send ignores its data argument, so null is accepted.
	/// </summary>
	public void ManualSendEvent()
	{
		Send(null);
	}
}
