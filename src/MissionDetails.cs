/*
 * A mission definition whose progress lives in the save and is fetched by type on each access.
 * Index clamps the saved 1-based level into the amounts table, so past the last level the final
 * amount and reward repeat, but IsComplete is false. Completing pays the reward, raises the level
 * and saves.
 */
using System;
using UnityEngine;

[Serializable]
public class MissionDetails
{
	public MissionType type;
	public int requiredLevel;
	public string missionPublicName = string.Empty;
	public string missionPublicDescription = string.Empty;
	public int[] requiredAmounts = new int[0];
	public int[] rewards = new int[0];

	public MissionData Data
	{
		get { return GM.inst.currentSaveData.GetMissionData(type); }
	}

	int Index
	{
		get { return Mathf.Clamp(Data.level, 1, requiredAmounts.Length) - 1; }
	}

	public int GetRequiredAmount()
	{
		return requiredAmounts[Index];
	}

	public int GetReward()
	{
		return rewards[Index];
	}

	public float GetNormalisedProgress()
	{
		return Mathf.Clamp01((float)Data.progress / GetRequiredAmount());
	}

	public bool IsComplete()
	{
		return Data.level <= requiredAmounts.Length && Data.progress >= GetRequiredAmount();
	}

	public void ReportProgress(int amount)
	{
		Data.progress += amount;
	}

	public void CompleteMission()
	{
		if (!IsComplete()) return;
		GM.inst.currentSaveData.AddCoins(GetReward());
		Data.level++;
		GM.inst.SaveGame(true);
	}
}
