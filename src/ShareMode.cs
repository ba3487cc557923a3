/// <summary>
/// Whether a share sends one screenshot or the recorder's snapshots as a GIF.
/// </summary>
public enum ShareMode
{
	Screenshot,
	Gif
}
