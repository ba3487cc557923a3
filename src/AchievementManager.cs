using UnityEngine;

// Unlocks achievements once, kept in the save, reported through Social until the report is taken.
public class AchievementManager : MonoBehaviour
{
	public static AchievementManager inst = null;

	void Awake()
	{
		inst = this;
	}

	public void UnlockAchievement(string id)
	{
		AchievementData data = GM.inst.currentSaveData.achievementData.Find(a => a.id == id);
		if (data == null)
		{
			data = new AchievementData { id = id };
			GM.inst.currentSaveData.achievementData.Add(data);
		}
		if (!data.reported)
		{
			Social.ReportProgress(id, 100.0, success => data.reported = success);
		}
	}
}
