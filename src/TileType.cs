/// <summary>
/// Tile kinds; DestructibleEasy and DestructibleMedium are aliases equal to Destructible, so they
/// compare equal to it.
/// </summary>
public enum TileType
{
	Destructible,
	DestructibleTough,
	DestructibleKill,
	DestructibleExplode,
	InvincibleVisible,
	Gem,
	JewelRed,
	JewelOrange,
	JewelPurple,
	JewelGreen,
	JewelLightBlue,
	JewelYellow,
	JewelPink,
	JewelBlue,
	JewelWhite,
	Laser,
	DestructibleEasy = Destructible,
	DestructibleMedium = Destructible
}
