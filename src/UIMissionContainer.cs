/*
 * Fills a mission group's header with a locked or unlocked message for its required level,
 * comparing that level with the saved player level. It toggles the lock icon and the locked
 * overlay to match, and Refresh repeats this with the cached level.
 */
using System.Collections.Generic;
using UnityEngine;

public class UIMissionContainer : MonoBehaviour
{
	public RectTransform _transform;

	public LocalizationLabel_Format headerText;

	public GameObject lockIcon;

	public RectTransform lockedRoot;

	public List<UIMissionWidget> widgets;

	private int cachedLevel;

	public void Populate(int missionLevel)
	{
		cachedLevel = missionLevel;
		if (GM.inst.currentSaveData.level < missionLevel)
		{
			headerText.PopulateText("MISSION_LOCK", new string[1]
			{
				missionLevel.ToString()
			});
			lockIcon.SetActive(value: true);
		}
		else
		{
			headerText.PopulateText("MISSION_UNLOCKED", new string[1]
			{
				missionLevel.ToString()
			});
			lockIcon.SetActive(value: false);
		}
		SetLocked(GM.inst.currentSaveData.level < missionLevel);
	}

	private void SetLocked(bool state)
	{
		// Moving the overlay to the last sibling draws it over the widgets before it is shown or
		// hidden.
		lockedRoot.SetAsLastSibling();
		lockedRoot.gameObject.SetActive(state);
	}

	public void Refresh()
	{
		Populate(cachedLevel);
	}
}
