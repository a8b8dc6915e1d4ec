/// <summary>
/// Constant leaderboard IDs, one for total levels completed and one for challenge score.
/// </summary>
public static class GPGSIds
{
	public const string leaderboard_total_levels_completed = "LEADERBOARD_ID_TOTAL_LEVELS_COMPLETED";
	public const string leaderboard_challenge_score_leaderboard = "LEADERBOARD_ID_CHALLENGE_SCORE";
}
