/// <summary>
/// Recording modes: automatic, manual and broadcast.
/// </summary>
public enum RecordMode
{
	Auto,
	Manual,
	Broadcast
}
