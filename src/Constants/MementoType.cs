namespace Constants
{
	/// <summary>
	/// Which originator a memento was recorded from.
	/// </summary>
	public enum MementoType
	{
		kNone,
		kBallLauncher,
		kBallQueue,
		kBlocker,
		kFunnel,
		kFunnelGoal,
		kScoreManager
	}
}
