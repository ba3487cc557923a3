/// <summary>
/// One mission's saved state: a 1-based level indexing the required amounts, and progress.
/// </summary>
public class MissionData
{
	public int level = 1;
	public int progress;
}
