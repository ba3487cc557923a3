/// <summary>
/// Event ids cast to int as keys for a player's miscellaneous counts.
/// </summary>
public enum MiscellaneousEvent
{
	CausedExplosion,
	TotalCash,
	BestDepth,
	BestGems,
	GiftPacksOpened,
	CurrentLevel
}
