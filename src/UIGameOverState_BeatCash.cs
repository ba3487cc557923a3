/*
 * Game-over panel that counts the thisDepth label up from 0 to the player's cashEarned over about
 * one second. It then snaps to the exact value and bounces the label.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;


public class UIGameOverState_BeatCash : UIGameOverState
{
    public Text thisDepth;
    public RectTransform thisDepthRect;

    public override void Play(bool fast = false)
    {
        base.Play(fast);

		if (!fast)
		{
		  SM.inst.PlaySFX(SFXType.UI_GAME_OVER_SLIDE_UP, Vector3.zero);
        }
        thisDepth.text = "0";
    }

    protected override IEnumerator Process(float delay)
    {
        Vector2 pos = thisDepthRect.anchoredPosition;
        yield return new WaitForSeconds(delay);

        float counter = 0;
        int cnt = 0;
        // Only the normal 0.5 s delay plays the counting sound; fast play uses 0.25 s.
        if (delay > 0.3f)
       {
         SM.inst.PlaySFX(SFXType.UI_NUMBER_CYCLE, Vector3.zero);
       }

       float t = 1;
        while (t > 0)
        {
            t -= Time.deltaTime;

            // Dividing by 1/deltaTime adds cashEarned × deltaTime each frame; for example, 300
            // cash at 0.02 s frames adds 6 per frame. With fastForward, the loop runs without
            // yielding and finishes within one frame.
            counter += (Digger_Player.PrimaryPlayer.cashEarned / (1f / Time.deltaTime));
            cnt++;
            thisDepth.text = string.Format("{0:0}", counter);

            if (!fastForward)
            {
                yield return null;
            }
        }

        SM.inst.PlaySFX(SFXType.UI_BEATBESTGEMS, Vector3.zero);

        thisDepth.text = string.Format("{0:0}", Digger_Player.PrimaryPlayer.cashEarned);
        thisDepthRect.anchoredPosition += new Vector2(0, 25);

        Go.to(thisDepthRect, 0.5f, new GoTweenConfig().anchoredPosition(pos).setEaseType(GoEaseType.ElasticOut));
        Complete();
    }

    public override void Complete()
    {
        base.Complete();
    }
}
