/*
 * A singleton for the in-play HUD. It fades its canvas instantly or over half a second, shows
 * depth with an m suffix and cash, and fills the level through the LEVEL format from the primary
 * player. UpdateStart resets all of these for a new run and needs the primary player to exist.
 */
using UnityEngine;
using UnityEngine.UI;

public class InGameHUD : MonoBehaviour
{
	public static InGameHUD inst = null;

	public CanvasGroup canvas;

	public Text depthText;

	public Text cashText;

	public LocalizationLabel_Format levelTextFormat;

	public UIBestMarker bestDepthMarker;

	public CanvasGroup gemWaitingText;

	private void Awake()
	{
		inst = this;
	}

	public void Toggle(bool state, bool instant)
	{
		canvas.SetCanvas(state, instant ? 0f : 0.5f);
	}

	public void UpdateStart()
	{
		UpdateDepth(0);
		UpdateCash(0);
		UpdateLevel();
		ShowBest(false);
		gemWaitingText.alpha = 0f;
	}

	public void UpdateDepth(int depth)
	{
		depthText.text = depth + "m";
	}

	public void UpdateCash(int cash)
	{
		cashText.text = cash.ToString();
	}

	public void UpdateLevel()
	{
		levelTextFormat.PopulateText("LEVEL", Digger_Player.PrimaryPlayer.level.ToString());
	}

	public void ShowBest(bool state)
	{
		bestDepthMarker.Toggle(state);
	}
}
