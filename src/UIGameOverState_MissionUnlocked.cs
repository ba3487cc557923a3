/*
 * Game-over panel for mission unlocks. When the DigMetres mission is at level 1 and unfinished, it
 * reports that mission's full required amount to complete it. It then plays the unlock sound and
 * marks itself done at once.
 */
using UnityEngine;

public class UIGameOverState_MissionUnlocked : UIGameOverState
{
    public override void Play(bool fast = false)
    {
        base.Play(fast);

		if (!fast)
		{
          SM.inst.PlaySFX(SFXType.UI_GAME_OVER_SLIDE_UP, Vector3.zero);
        }
		//UNLOCK MISSIONS
		if (MM.inst.GetMission(MissionType.DigMetres).Data.level == 1 && !MM.inst.GetMission(MissionType.DigMetres).IsComplete())
		{
			MM.inst.GetMission(MissionType.DigMetres).ReportProgress(MM.inst.GetMission(MissionType.DigMetres).GetRequiredAmount());
		}

		SM.inst.PlaySFX(SFXType.UI_MISSION_UNLOCKED, Vector3.zero);
		//END MISSIONS

        Complete();
    }

    public override void Complete()
    {
        base.Complete();
    }
}
