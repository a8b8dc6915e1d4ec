/// <summary>
/// A reward, activated with an arbitrary object argument.
/// </summary>
public interface IReward
{
	void ActivateReward(object obj);
}
