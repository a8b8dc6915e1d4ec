/*
 * A reward holds one struct value. Each subclass sends that value as event data through Messenger
 * when ActivateReward runs, and whatever listens for that event applies the reward.
 */
using System;
using UnityEngine;

public abstract class Reward<T> : IReward where T : struct{

	[SerializeField]
	protected T reward;

	protected Reward()
	{
	}

	public void Set(T toSet){
		reward = toSet;
	}

	/// <summary>
	/// The base version does nothing, and none of the overrides shown read obj.
	/// </summary>
	public virtual void ActivateReward(object obj){

	}
}

public class PowerUpReward : Reward<PowerUpID>{

	public PowerUpReward(){

	}

	public override void ActivateReward (object obj){
		Messenger.SendEvent(Events.kPowerUpTryApply, new EventData(reward));	
	}
}

class LevelUnlockReward : Reward<LevelID>{

	public LevelUnlockReward(){

	}

	/// <summary>
	/// This is write-only and has the same effect as Set.
	/// </summary>
	public LevelID DataToSend{
		set{
			reward = value;
		}
	}

	public override void ActivateReward (object obj){
		base.ActivateReward (obj);

		Messenger.SendEvent(Events.kLevelUnlockTryApply, new EventData(reward));	
	}
}

class ProductUnlockReward : Reward<int>{

	public ProductUnlockReward(){

	}

	public int DataToSend{
		set{
			reward = value;
		}
	}

	/// <summary>
	/// The int sent is the value last given to DataToSend or Set, and 0 if neither was called.
	/// </summary>
	public override void ActivateReward (object obj){
		base.ActivateReward (obj);

		Messenger.SendEvent(Events.kProductUnlockTryApply, new EventData(reward));	
	}
}

[Serializable]
public class StarCurrencyReward : Reward<int>{

	public StarCurrencyReward(){

	}

	public int DataToSend{
		set{
			reward = value;
		}
	}

	/// <summary>
	/// This reward sends the extra stars event with the star amount as its data.
	/// </summary>
	public override void ActivateReward (object obj){
		base.ActivateReward (obj);

		Messenger.SendEvent(Events.kExtraStarsTryApply, new EventData(reward));	
	}
}
