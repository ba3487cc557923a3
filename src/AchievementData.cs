// An achievement the player unlocked, and whether Social has taken the report.
public class AchievementData
{
	public string id;
	public bool reported;
}
