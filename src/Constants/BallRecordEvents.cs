namespace Constants
{
	/// <summary>
	/// What can happen to a launched ball. The values run from 0 without gaps and kCOUNT stays last,
	/// since BallHistory loops up to it.
	/// </summary>
	public enum BallRecordEvents
	{
		kSuccess,
		kHitBlocker,
		kHitFunnelWall,
		kEnteredFunnel,
		kPassedThroughBlocker,
		kCOUNT
	}
}
