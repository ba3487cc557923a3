/// <summary>
/// Reasons a UI container can take focus.
/// </summary>
public enum ContainerFocusReason
{
	Initial,
	Spawn,
	CameFromSomewhere,
	FocusMovedDownStack,
	NavigatedToNewStack
}
