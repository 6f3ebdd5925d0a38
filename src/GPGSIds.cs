/// <summary>
/// Holds three constant leaderboard identifier strings, one each for extra hard, hard and normal.
/// </summary>
public static class GPGSIds {
	public const string leaderboard__extra_hard = "YOUR_EXTRA_HARD_LEADERBOARD_ID";
	public const string leaderboard__hard = "YOUR_HARD_LEADERBOARD_ID";
	public const string leaderboard__normal = "YOUR_NORMAL_LEADERBOARD_ID";
}
