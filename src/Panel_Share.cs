/*
 * Shows the share panel while it is on the UIContainer stack. A Share click posts a message with
 * the player's best depth, attaching either the recorder's snapshots or its single screenshot
 * depending on the save's ShareMode, then marks the recording saved and logs an analytics event.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class Panel_Share : UIContainer
{
	public enum ShareContext
	{
		EndOfGame,
		MidGame
	}

	public static Panel_Share inst = null;

	public ShareContext currentShareContext;

	public GameObject _root;

	private void Awake()
	{
		inst = this;
	}

	protected override void OnGainedFocus(ContainerFocusReason reason)
	{
		base.OnGainedFocus(reason);
		_root.SetActive(true);
	}

	protected override void OnLostFocus(ContainerFocusReason reason)
	{
		base.OnLostFocus(reason);
		// Covering this panel sends CameFromSomewhere, so it stays visible under a panel pushed on
		// top and hides only when popped or cleared.
		if (reason == ContainerFocusReason.FocusMovedDownStack)
			_root.SetActive(false);
	}

	public void OnClickedShare()
	{
		Recorder r = LM.inst.recorder;
		string text = string.Format("I dug {0}m in Digby!", Digger_Player.PrimaryPlayer.bestDepth);
		if (GM.inst.currentSaveData.ShareMode == ShareMode.Gif)
			NativeShare.Share(text, r.snapshots.ToArray());
		else
			NativeShare.Share(text, r.screenshot);
		r.saved = true;
		Analytics.CustomEvent("Share", new Dictionary<string, object>
		{
			{ "context", currentShareContext.ToString() },
			{ "mode", GM.inst.currentSaveData.ShareMode.ToString() }
		});
	}

	public void OnClickedClose()
	{
		// Pops this panel and everything above it.
		CancelInput();
	}
}
