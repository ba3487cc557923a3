/// <summary>
/// Seven values; None comes first, so it is the default zero.
/// </summary>
public enum KillReason
{
	None,
	Digger,
	Explosion,
	Laser,
	Lava,
	CaveIn,
	Volume
}
