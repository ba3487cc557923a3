/// <summary>
/// Level phases LM switches between. While Resetting, LM's Update does nothing.
/// </summary>
public enum LevelState
{
	None,
	Playing,
	GameOver,
	Resetting
}
