/*
 * Each level costs round(baseLevelCost × 1.25^level) metres. Play shows the current level, the
 * metres still needed and the multiplier. Process animates the slider from the saved progress and
 * writes the run's total into the save data. For each full level, it spends that level's cost,
 * raises the level and pops the icons, and it ends with a partial fill.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Handles advancing in levels in the game over with some silly maths.
/// </summary>

public class UIGameOverState_Level : UIGameOverState {
    public LocalizationLabel_Format levelText;
    public LocalizationLabel_Format currentLevelText;
    public Slider levelSlider;
    public RectTransform icon;
    public RectTransform iconGem;
    public Text multiText;

    public override void Play(bool fast = false)
    {
        base.Play(fast);

        if (!fast)
        {
          SM.inst.PlaySFX(SFXType.GO_NEXT_LEVEL_SLIDE_IN, Vector3.zero);
        }

		currentLevelText.PopulateText("LEVEL", GM.inst.currentSaveData.level.ToString());

        // For example, baseLevelCost 100 at level 2 costs round(156.25) = 156 metres.
        int startingLevel = Mathf.RoundToInt(Digger_Player.PrimaryPlayer.baseLevelCost * Mathf.Pow(1.25f, GM.inst.currentSaveData.level));
        int howMuchNeededForNext = startingLevel - GM.inst.currentSaveData.currentDepthTotal;
        levelText.PopulateText("NEXT_LEVEL", howMuchNeededForNext.ToString());

        multiText.text = string.Format("x{0:0.00}", GM.inst.currentSaveData.GetLevelMulti());


    }

    protected override IEnumerator Process(float delay)
    {
        //Multi Standard effect
        int totalDepthReached = Digger_Player.PrimaryPlayer.currentDepthTotalAll;

        int startingLevel = GM.inst.currentSaveData.level;
        int startingLevelCost = Mathf.RoundToInt(Digger_Player.PrimaryPlayer.baseLevelCost * Mathf.Pow(1.25f, startingLevel));

        int balance = 0;
        // Progress fraction before this run; for example, 40 of 100 metres gives 0.4.
        float startingVal = (float)GM.inst.currentSaveData.currentDepthTotal / startingLevelCost;

        //Start and animate to what we've raced for this run.
        float finalVal = 1;

        int metersLeft = startingLevelCost - GM.inst.currentSaveData.currentDepthTotal;
        levelText.PopulateText("NEXT_LEVEL", metersLeft.ToString());

        float metersDone = (startingLevelCost * startingVal);

        levelSlider.value = startingVal;
        yield return new WaitForSeconds(delay);

        // Overwrites the saved total with the player's currentDepthTotalAll, which the loop below
        // then spends level by level.
        GM.inst.currentSaveData.currentDepthTotal = totalDepthReached;

        // Reaching the cost exactly also yields 1 through the else branch, so that case still
        // levels up.
        if (GM.inst.currentSaveData.currentDepthTotal > startingLevelCost)
        {
            finalVal = 1;
        }
        else
        {
            finalVal = (float)GM.inst.currentSaveData.currentDepthTotal / startingLevelCost;
        }

        bool loop = true;

        Debug.LogWarning(string.Format("Depth Reached {0}, Level Cost {1}, Level {2}  fVal {3}",
            GM.inst.currentSaveData.currentDepthTotal,
            startingLevelCost,
            GM.inst.currentSaveData.level,
            finalVal
        ));

        while (loop)
        {
            // A pass that starts below a full bar is the last one.
            if (finalVal < 1)
            {
                loop = false;
            }

            float t = 1;
            float amount = finalVal - startingVal;

			if (delay > 0.3f)
	       {
		   	 SM.inst.PlaySFX(SFXType.GO_NUMBER_CYCLE, Vector3.zero);
	       }

            while (t > 0)
            {
                t -= Time.deltaTime;
                // Adds amount × deltaTime per frame, so the slider covers the gap in about one
                // second. Under fastForward the yields are skipped and the pass finishes in one
                // frame.
                startingVal += (amount / (1f / Time.deltaTime));
                levelSlider.value = startingVal;

                metersDone = (startingLevelCost * startingVal);
                levelText.PopulateText("NEXT_LEVEL", Mathf.RoundToInt(startingLevelCost - metersDone).ToString());
                if (!fastForward)
                {
                    yield return null;
                }
            }



            // Trace with cost 100, saved 40 and total 170: the bar fills from 0.4 to 1 and 100 is
            // spent, leaving 70. The level rises to 1 with cost 125, and the next pass fills from
            // 0 to 0.56 and stops.
            if (GM.inst.currentSaveData.currentDepthTotal >= startingLevelCost)
            {
                startingVal = 0;
                // Leftover metres carry into the next level.
                GM.inst.currentSaveData.currentDepthTotal -= startingLevelCost;
                GM.inst.currentSaveData.level++;
                SM.inst.PlaySFX(SFXType.GO_COMPLETE_ONE, Vector3.zero);
                startingLevelCost = Mathf.RoundToInt(Digger_Player.PrimaryPlayer.baseLevelCost * Mathf.Pow(1.25f, GM.inst.currentSaveData.level));
                metersDone = 0;
                metersLeft = startingLevelCost;

				currentLevelText.PopulateText("LEVEL", GM.inst.currentSaveData.level.ToString());

                levelText.PopulateText("NEXT_LEVEL", startingLevelCost.ToString());

                // The icons are enlarged and then tweened back to normal size, giving a pop for
                // each level gained.
                icon.localScale = new Vector3(1.3f, 1.3f, 1.3f);
                Go.killAllTweensWithTarget(icon);
                Go.to(icon, 0.5f, new GoTweenConfig().scale(Vector3.one, false).setEaseType(GoEaseType.ElasticOut));

                multiText.text = string.Format("x{0:0.00}", GM.inst.currentSaveData.GetLevelMulti());

                iconGem.localScale = new Vector3(1.5f, 1.5f, 1.5f);
				Go.killAllTweensWithTarget(iconGem);
				Go.to(iconGem, 0.5f, new GoTweenConfig().scale(Vector3.one, false).setEaseType(GoEaseType.ElasticOut));

                if (!fastForward)
                {
                    yield return new WaitForSeconds(0.3f);
                }
            }

             // Clamped so that a remainder larger than the new cost fills the bar and keeps
             // looping.
             finalVal = Mathf.Clamp01((float)GM.inst.currentSaveData.currentDepthTotal / startingLevelCost);

            if (loop)
            {
                Debug.LogWarning(string.Format("Depth Reached {0}, Level Cost {1}, Level {2}  fVal {3}",
                    GM.inst.currentSaveData.currentDepthTotal,
                    startingLevelCost,
                    GM.inst.currentSaveData.level,
                    finalVal
                ));
            }
        }
        yield return null;
        
        if (icon.localScale.x > 0.65f)
        {
            yield return new WaitForSeconds(0.5f);
        }

        Complete();
    }

    public override void Complete()
    {
        base.Complete();
    }
}
