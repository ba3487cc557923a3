/// <summary>
/// Names the arrow button kinds, from Settings through to a closing arrow.
/// </summary>
public enum ArrowButtonType
{
	Settings,
	Missions,
	Stats,
	Digbots,
	GameCentre,
	Video,
	Google,
	LeaderboardsGP,
	ArrowClose
}
