/// <summary>
/// How a practice run ended: manual exit, death or reaching the end.
/// </summary>
public enum PracticeExitState
{
	Manual,
	Death,
	End
}
