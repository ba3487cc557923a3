/*
 * Pause menu that stops the game by setting timeScale to 0. Resuming runs a three-second countdown
 * in real time, with input blocked, then pops the panel. OnLostFocus restores time and the player
 * state when focus moves down the stack. Quitting charges the run's play time to the cards and
 * resets the level.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class Panel_Pause : UIContainer
{
	private void Awake()
	{
		Panel_Pause.inst = this;
	}

	protected override void OnGainedFocus(ContainerFocusReason reason)
	{
		base.OnGainedFocus(reason);
		// A screenshot is taken only when the panel first opens, not when focus comes back to it.
		if (GM.inst.currentSaveData.ShareMode == ShareMode.Screenshot && reason == ContainerFocusReason.Spawn)
		{
			LM.inst.recorder.TakeScreenshot();
		}
		// The quit button appears only after at least one run; the resume button moves left to
		// make room for it.
		if (GM.inst.currentSaveData.NumRuns > 0)
		{
			this.buttonQuit.SetActive(true);
			this.resumeRect.anchoredPosition = new Vector2(-55f, -185f);
		}
		else
		{
			this.buttonQuit.SetActive(false);
			this.resumeRect.anchoredPosition = new Vector2(0f, -185f);
		}
		this._root.SetActive(true);
		this._countdownRoot.SetActive(false);
		Time.timeScale = 0f;
		CM.inst.StopShaking();
	}

	protected override void OnLostFocus(ContainerFocusReason reason)
	{
		base.OnLostFocus(reason);
		if (reason == ContainerFocusReason.FocusMovedDownStack)
		{
			this._root.SetActive(false);
			if (Digger_Player.PrimaryPlayer != null)
			{
				Digger_Player.PrimaryPlayer.OnPauseMenuClosed();
			}
			Time.timeScale = 1f;
			LM.inst.recorder.saved = false;
		}
	}

	public void OnClickedResume()
	{
		base.StartCoroutine(this.Countdown());
	}

	/// <summary>
	/// Uses real-time waits because timeScale is 0 here and scaled waits would not advance. Time
	/// itself is restored in OnLostFocus, not here.
	/// </summary>
	private IEnumerator Countdown()
	{
		this._root.SetActive(false);
		this._countdownRoot.SetActive(true);
		this.countdownText.text = "3";
		SprocketInputModule.inst.blockInput = true;
		yield return new WaitForSecondsRealtime(1f);
		this.countdownText.text = "2";
		yield return new WaitForSecondsRealtime(1f);
		this.countdownText.text = "1";
		yield return new WaitForSecondsRealtime(1f);
		SprocketInputModule.inst.blockInput = false;
		this._countdownRoot.SetActive(false);
		UIContainer.ForceGoBack();
		yield break;
	}

	public void OnClickedQuit()
	{
		this.CancelInput();
		CardM.inst.DeductCardTime(Digger_Player.PrimaryPlayer.timePlayed);
		Panel_PreGame.inst.Show_Logo(LogoState.Show, false);
		LM.inst.SwitchState(LevelState.Resetting);
	}

	public void OnClickedShare()
	{
		Panel_Share.inst.FocusOnThis();
		Panel_Share.inst.currentShareContext = Panel_Share.ShareContext.MidGame;
	}

	/// <summary>
	/// Back or cancel input resumes through the same countdown.
	/// </summary>
	protected override void OnCancel()
	{
		base.OnCancel();
		this.OnClickedResume();
	}

	public static Panel_Pause inst = null;

	public GameObject _root;

	public GameObject _countdownRoot;

	public Text countdownText;

	public RectTransform resumeRect;

	public GameObject buttonQuit;
}
