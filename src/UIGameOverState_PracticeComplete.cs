using UnityEngine;

// Closes a practice run: nothing was recorded, the next run counts.
public class UIGameOverState_PracticeComplete : UIGameOverState
{
	public override void Play(bool fast = false)
	{
		base.Play(fast);

		if (!fast)
		{
			SM.inst.PlaySFX(SFXType.UI_GAME_OVER_SLIDE_UP, Vector3.zero);
		}
	}
}
