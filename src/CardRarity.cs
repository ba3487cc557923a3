/// <summary>
/// Card rarities with fixed values 0 to 2.
/// </summary>
public enum CardRarity
{
	Common = 0,
	Rare = 1,
	Epic = 2
}
