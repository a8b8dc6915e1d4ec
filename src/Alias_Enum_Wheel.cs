/// <summary>
/// Indices for the wheel's drawn parts and funnel parts; each kCOUNT equals its enum's member
/// count.
/// </summary>
public enum WheelElements
{
	kOuterRim,
	kInnerCircle,
	kInnerFillerCircle,
	kCentreCircle,
	kFunnelLid,
	kFunnelBackdrop,
	kBlocker,
	kFunnelSegment,
	kFunnelWalls,
	kOutwardLines,
	kCOUNT
}


public enum FunnelElements
{
	kBackDrop,
	kLid,
	kCOUNT,
}
