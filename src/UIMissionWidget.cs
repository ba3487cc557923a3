/*
 * Renders one mission row from MissionDetails. Stars come from the mission's level. The row then
 * shows either progress, a description and a claim button enabled only when complete, or a
 * completed state once the level passes the star count. Claiming completes the mission, flashes
 * the background, blocks input briefly, sprays coins and repopulates from the cached mission.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIMissionWidget : MonoBehaviour
{
	public RectTransform _rootTransform;

	public LocalizationLabel_Format missionName;

	public LocalizationLabel_Format missionDescription;

	public Slider missionNormalisedProgress;

	public GameObject[] starsOff;

	public GameObject[] starsOn;

	public GameObject completeIcon;

	public Image back;

	public UIKey completeButton;

	public Text comleptionValue;

	private MissionDetails cachedMission;

	public int internalLevelUnlock;

	/// <summary>
	/// The mission last passed to Populate; it stays null until Populate runs.
	/// </summary>
	public MissionDetails CachedMissionDetails => cachedMission;

	public void Refresh()
	{
		Populate(cachedMission, completeButton.container);
	}

	public void Populate(MissionDetails details, UIContainer container)
	{
		cachedMission = details;
		if (missionName != null)
		{
			missionName.PopulateText(details.missionPublicName);
		}
		// With 3 stars, levels 1–3 still show progress, and level 4 or higher counts as fully
		// done.
		bool allLevelsDone = details.Data.level > starsOn.Length;
		for (int i = 0; i < starsOn.Length; i++)
		{
			// The number of lit stars is level minus 1, so level 3 with 3 stars lights two and
			// leaves one off. starsOff is indexed alongside starsOn, so it must be at least as
			// long.
			starsOn[i].SetActive(i < details.Data.level - 1);
			starsOff[i].SetActive(i >= details.Data.level - 1);
		}
		if (!allLevelsDone)
		{
			if (missionNormalisedProgress != null)
			{
				missionNormalisedProgress.value = details.GetNormalisedProgress();
			}
			if (completeButton != null)
			{
				// The button keeps the given container so that Refresh and the click handler can
				// pass it back to Populate.
				completeButton.container = container;
				completeButton.gameObject.SetActive(true);
				completeButton.SetDisabled(!details.IsComplete());
				comleptionValue.text = details.GetReward().ToString();
			}
			if (completeIcon != null)
			{
				completeIcon.SetActive(false);
			}
			if (missionNormalisedProgress != null && !missionNormalisedProgress.gameObject.activeSelf)
			{
				missionNormalisedProgress.gameObject.SetActive(true);
			}
			if (missionDescription != null)
			{
				int requiredAmount = details.GetRequiredAmount();
				// Unlock missions show only the target. Others show progress clamped to 0..target,
				// so a progress of 120 toward 100 reads 100 and 100.
				if (details.type == MissionType.Unlock)
				{
					missionDescription.PopulateText(details.missionPublicDescription, requiredAmount.ToString());
				}
				else
				{
					missionDescription.PopulateText(details.missionPublicDescription, Mathf.Clamp(details.Data.progress, 0, requiredAmount).ToString(), requiredAmount.ToString());
				}
			}
		}
		else
		{
			if (completeIcon != null)
			{
				completeIcon.SetActive(true);
			}
			if (completeButton != null)
			{
				completeButton.gameObject.SetActive(false);
			}
			if (missionNormalisedProgress != null && missionNormalisedProgress.gameObject.activeSelf)
			{
				missionNormalisedProgress.gameObject.SetActive(false);
			}
			if (missionDescription != null)
			{
				missionDescription.PopulateText("MISSIONCOMPLETE");
			}
		}
	}

	public void OnClickedCompleteMission()
	{
		cachedMission.CompleteMission();
		if (back != null)
		{
			Color color = back.color;
			back.color = new Color(1f, 1f, 1f, 1f);
			back.colorTo(0.5f, color);
		}
		// Input is blocked for 1 s by default, and longer for the larger rewards below.
		SprocketInputModule.realTimeBlocker = Time.unscaledTime + 1f;
		int reward = cachedMission.GetReward();
		// Here the reward only sets the coin spray and the block time. A reward of 50 sprays 35,
		// 100 sprays 50 and blocks for 1.5 s, and anything above 100 sprays 75 and blocks for 2 s.
		// Any other value sprays its own amount.
		if (reward == 50)
		{
			reward = 35;
		}
		else if (reward == 100)
		{
			reward = 50;
			SprocketInputModule.realTimeBlocker = Time.unscaledTime + 1.5f;
		}
		else if (reward > 100)
		{
			reward = 75;
			SprocketInputModule.realTimeBlocker = Time.unscaledTime + 2f;
		}
		CoinIcon.moveDuration = 0.75f;
		Panel_TextPopup.inst.SpamCoinsBig(reward, completeButton.transform.position);
		// Repopulating reads the mission data again after CompleteMission, so the row reflects
		// whatever it changed.
		Populate(cachedMission, completeButton.container);
	}
}
