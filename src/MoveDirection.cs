/// <summary>
/// A direction type whose only value is None.
/// </summary>
public enum MoveDirection
{
	None
}
