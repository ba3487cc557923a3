/// <summary>
/// Card list filter: none, or only available cards.
/// </summary>
public enum CardFilter
{
	None = 0,
	OnlyAvailable = 1
}
