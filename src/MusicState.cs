/// <summary>
/// A music state type whose only value is Menu.
/// </summary>
public enum MusicState
{
	Menu
}
