/// <summary>
/// Directions passed to a digger's Move, with None meaning no direction.
/// </summary>
public enum DiggerMoveDirection
{
	None,
	Up,
	Down,
	Left,
	Right
}
