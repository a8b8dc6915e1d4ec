/// <summary>
/// Power-up kinds: kNone is -1, and kCount is 4, the number of real power-ups.
/// </summary>
public enum PowerUpID
{
	kNone 		= -1,
	kExtraBall  = 0,
	kRollBack,
	kJokerBall,
	kExtraStars,
	kCount,
}
