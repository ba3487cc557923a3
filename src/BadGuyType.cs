/// <summary>
/// The two bad guy kinds, drawn as 'E' and 'H' on the run map.
/// </summary>
public enum BadGuyType
{
	Exploder,
	HorizontalTunneller
}
