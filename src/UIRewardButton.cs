/*
 * Activates the assigned reward, passing null, before the base send runs; with no reward only the
 * base send runs.
 */
using UnityEngine;

public class UIRewardButton : EventTriggerButton 
{
    protected IReward reward = null;
    public IReward DataToSend { set { reward = value; } }

    protected override void Send(UnityEngine.EventSystems.BaseEventData data)
    {
        if (reward != null)
        {
            reward.ActivateReward(null);
        }
        base.Send(data);
    }
}
