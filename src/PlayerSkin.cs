/// <summary>
/// Character skins, with Random as the last member.
/// </summary>
public enum PlayerSkin
{
	Default,
	Explodonaut,
	Robot,
	Miner,
	Ninja,
	Pirate,
	Random
}
