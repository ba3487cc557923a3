public enum MusicState
{
	Menu,
	Game
}
