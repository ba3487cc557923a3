/*
 * Game-over panel for dig-bot unlocks. Before its standard slide and wait, it adds this run's best
 * depth to the saved metre count. It unlocks the next bot once that count passes the next
 * requirement.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class UIGameOverState_BotUnlock : UIGameOverState {
    public override void Play(bool fast = false)
    {
        base.Play(fast);
        if (!fast)
        {
          SM.inst.PlaySFX(SFXType.GO_DIGBOT_SLIDE_IN, Vector3.zero);
        }
    }

    protected override IEnumerator Process(float delay)
    {
        // Process contains no yield, so this runs immediately when Play starts the coroutine,
        // before any delay.
        ProcessProgress();

        return base.Process(delay);
    }

    public static void ProcessProgress()
    {
        int metresTravelled = (int)Digger_Player.PrimaryPlayer.bestDepth;
        GM.inst.currentSaveData.metresTravelledOnCurrentBotLevel += metresTravelled;

        // metreUnlockRequirements is indexed by the current bot count. For example, requirements
        // {100, 300}, a count of 0 and 130 metres unlock one bot and reset the metres to 0,
        // dropping the extra 30. At most one bot unlocks per call.
        if (GM.inst.currentSaveData.maxBotCount < DBM.inst.metreUnlockRequirements.Length &&
            GM.inst.currentSaveData.metresTravelledOnCurrentBotLevel > DBM.inst.metreUnlockRequirements[GM.inst.
        currentSaveData.maxBotCount])
        {
            GM.inst.currentSaveData.maxBotCount++; DBM.inst.AddNewDigBot();

            GM.inst.currentSaveData.metresTravelledOnCurrentBotLevel = 0;

            Debug.LogWarning(string.Format("Unlocked a new bot - {0}!", DBM.inst.botNames[GM.inst.currentSaveData.maxBotCount - 1]));
            if (GM.inst.currentSaveData.maxBotCount >= DBM.inst.metreUnlockRequirements.Length)
            {
                Debug.LogWarning(string.Format("We've unlocked all of the bots!"));
            }
            else
            {
                Debug.LogWarning(string.Format("We've got a new bot to unlock! It's going to take {0}m to unlock {1}", DBM.inst.
                metreUnlockRequirements[GM.inst.currentSaveData.maxBotCount], DBM.inst.
                botNames[GM.inst.currentSaveData.maxBotCount]));
            }
        }
    }
}
