/// <summary>
/// The period a leaderboard query covers.
/// </summary>
public enum GKLeaderboardTimeScope
{
	Today,
	Week,
	AllTime
}
