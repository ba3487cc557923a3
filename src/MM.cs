/*
 * A singleton list of missions, found by type, that turns end-of-run stats into mission progress.
 * Progress goes only to missions whose requiredLevel the saved player level has reached. The
 * unlock mission keeps the highest level seen instead.
 */
using System.Collections.Generic;
using UnityEngine;

public class MM : MonoBehaviour
{
	public static MM inst = null;
	public List<MissionDetails> missions = new List<MissionDetails>();

	void Awake()
	{
		inst = this;
	}

	public MissionDetails GetMission(MissionType t)
	{
		return missions.Find(m => m.type == t);
	}

	public int NumMissionsComplete()
	{
		return missions.FindAll(m => m.requiredLevel <= GM.inst.currentSaveData.level && m.IsComplete()).Count;
	}

	public bool HasPlayerUnlockedMissionsThisRun(int oldLevel, int newLevel, out int level)
	{
		level = -1;
		foreach (MissionDetails m in missions)
		{
			// Finds the lowest required level in the range (oldLevel, newLevel]. For example,
			// missions at 3, 5 and 8 with old level 2 and new level 6 give 3.
			if (m.requiredLevel > oldLevel && m.requiredLevel <= newLevel && (level == -1 || m.requiredLevel < level))
				level = m.requiredLevel;
		}
		return level != -1;
	}

	public void ProcessMissionProgress(float depth, int cash, float time, KillReason reason, Digger_BadGuy badGuy, Tile tile,
		StatContainer drilled, StatContainer exploded, StatContainer killed, StatContainer misc)
	{
		Report(MissionType.DigMetres, (int)depth);
		Report(MissionType.CollectGems, cash);
		// Only the stat containers' totals feed missions.
		Report(MissionType.DrillTiles, drilled.GetTotal());
		Report(MissionType.ExplodeTiles, exploded.GetTotal());
		Report(MissionType.KillBadGuys, killed.GetTotal());
	}

	public void ProcessMissionProgressDigBots(int gems)
	{
		Report(MissionType.DigBotGems, gems);
	}

	public void ProcessMissionProgressLevel(int level)
	{
		MissionDetails m = GetMission(MissionType.Unlock);
		if (m != null)
			m.Data.progress = Mathf.Max(m.Data.progress, level);
	}

	void Report(MissionType t, int amount)
	{
		MissionDetails m = GetMission(t);
		if (m != null && m.requiredLevel <= GM.inst.currentSaveData.level)
			m.ReportProgress(amount);
	}
}
