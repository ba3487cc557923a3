/*
 * Fades the stats panel in and out on the UIContainer stack. Each focus rebuilds the save's stats,
 * but the player's stats survive only if the game over panel is on the stack, so they must come
 * from an earlier CacheStats call. When popped, it fades for 0.3 s and then deactivates the root.
 */
using System.Collections;
using UnityEngine;

// The stats screen: lifetime figures from the save, plus the last run's when opened from the game over.
public class Panel_Stats : UIContainer
{
	public static Panel_Stats inst = null;

	public GameObject _root;
	public CanvasGroup _mainCanvasGroup;

	public StatScreen_StatContainer saveDataContainer;
	public StatScreen_StatContainer playerContainer;

	void Awake()
	{
		inst = this;
		_mainCanvasGroup.SetCanvas(false, 0f);
	}

	public void CacheStats()
	{
		saveDataContainer = GM.inst.currentSaveData.GenerateStats();
		// Left null when there is no primary player.
		playerContainer = Digger_Player.PrimaryPlayer != null ? Digger_Player.PrimaryPlayer.GenerateStats() : null;
	}

	protected override void OnGainedFocus(ContainerFocusReason reason)
	{
		base.OnGainedFocus(reason);
		saveDataContainer = GM.inst.currentSaveData.GenerateStats();
		if (!Panel_GameOver.inst.IsInContainerStack())
			playerContainer = null;
		_root.SetActive(true);
		_mainCanvasGroup.SetCanvas(true, 0.3f);
	}

	protected override void OnLostFocus(ContainerFocusReason reason)
	{
		base.OnLostFocus(reason);
		if (reason == ContainerFocusReason.FocusMovedDownStack)
			StartCoroutine(FadeAndClose());
	}

	IEnumerator FadeAndClose()
	{
		_mainCanvasGroup.SetCanvas(false, 0.3f);
		yield return new WaitForSeconds(0.3f);
		_root.SetActive(false);
	}
}
