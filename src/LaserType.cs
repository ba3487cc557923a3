/// <summary>
/// The kinds a laser tile can be set to: persistent or timed.
/// </summary>
public enum LaserType
{
	Persistent,
	Timed
}
