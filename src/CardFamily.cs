/// <summary>
/// Card families with fixed values. GetSprite indexes defaultFamilySprites by these values, None
/// being 0.
/// </summary>
public enum CardFamily
{
	None = 0,
	Drilling = 1,
	Shields = 2,
	Currency = 3,
	Death = 4,
	Enemy = 5,
	World = 6,
	Wildcard = 7
}
