/// <summary>
/// What a bet card measures: depth or drilling.
/// </summary>
public enum CardBetType
{
	Depth,
	Drilling
}
