/// <summary>
/// The kinds of goal a mission can set.
/// </summary>
public enum MissionType
{
	Unlock,
	DigMetres,
	CollectGems,
	DrillTiles,
	ExplodeTiles,
	KillBadGuys,
	DigBotGems
}
