/// <summary>
/// Theme kinds; TM uses each value except Random as a list index.
/// </summary>
public enum ThemeTypes
{
	Classic,
	Ice,
	Desert,
	Jungle,
	Lava,
	Crystal,
	Candy,
	Ocean,
	Space,
	Neon,
	Random
}
