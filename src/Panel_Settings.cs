/*
 * Creates the rows on the first focus. Each row is a label function and a click action, paired by
 * index with a shown copy of the hidden prefab. Every focus repopulates the rows from the save, so
 * the labels follow it. Removal from the stack saves the game and fades the canvas out over 0.3
 * seconds before hiding the root.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

// The settings screen: volume sliders, then one row per setting of the save and per panel it opens.
public class Panel_Settings : UIContainer
{
	public static Panel_Settings inst = null;

	public GameObject _root;
	public CanvasGroup _mainCanvasGroup;
	public UISettingsButton buttonPrefab;

	List<UISettingsButton> buttons = new List<UISettingsButton>();
	List<SettingsButtonConfig> configs = new List<SettingsButtonConfig>();

	void Awake()
	{
		inst = this;
		// The prefab stays hidden; only its copies are shown.
		buttonPrefab.gameObject.SetActive(false);
		_mainCanvasGroup.SetCanvas(false, 0f);
	}

	SaveData Save
	{
		get { return GM.inst.currentSaveData; }
	}

	void AddRow(System.Func<string> key, System.Action click)
	{
		configs.Add(new SettingsButtonConfig { keyCallback = key, clickCallback = click });
		UISettingsButton button = Instantiate(buttonPrefab, buttonPrefab.transform.parent);
		// Each row sits 60 units below the last: the third row, added while two buttons exist,
		// goes to y = -120.
		button._transform.anchoredPosition = new Vector2(0f, -buttons.Count * 60f);
		button.gameObject.SetActive(true);
		buttons.Add(button);
	}

	void CreateRows()
	{
		AddRow(() => "SETTINGS_LANGUAGE", () => Panel_Language.inst.FocusOnThis());
		AddRow(() => Save.opt_muteAudio ? "SETTINGS_SOUND_OFF" : "SETTINGS_SOUND_ON", () => Save.opt_muteAudio = !Save.opt_muteAudio);
		AddRow(() => Save.opt_notifications ? "SETTINGS_NOTIFICATIONS_ON" : "SETTINGS_NOTIFICATIONS_OFF", OnClickedNotifications);
		AddRow(() => Save.opt_conserveBattery ? "SETTINGS_BATTERY_ON" : "SETTINGS_BATTERY_OFF", OnClickedBattery);
		AddRow(() => Save.screenShake ? "SETTINGS_SHAKE_ON" : "SETTINGS_SHAKE_OFF", () => Save.screenShake = !Save.screenShake);
		// Cycles through 0, 1, 2 and back to 0. The label uses that number's ParticleIntensity
		// name in upper case.
		AddRow(() => "SETTINGS_PARTICLES_" + ((ParticleIntensity)Save.particleIntensity).ToString().ToUpper(), () => Save.particleIntensity = (Save.particleIntensity + 1) % 3);
		AddRow(() => Save.showFrameRate ? "SETTINGS_FPS_ON" : "SETTINGS_FPS_OFF", () => Save.showFrameRate = !Save.showFrameRate);
		AddRow(() => "SETTINGS_SHARE_" + Save.ShareMode.ToString().ToUpper(), () => Save.ShareMode = Save.ShareMode == ShareMode.Screenshot ? ShareMode.Gif : ShareMode.Screenshot);
		AddRow(() => "SETTINGS_WHATS_NEW", () => Panel_WhatsNew.inst.Populate());
		AddRow(() => "SETTINGS_RATE_US", () => Panel_RateUs.inst.FocusOnThis());
		AddRow(() => "SETTINGS_CREDITS", () => Panel_Credits.inst.FocusOnThis());
	}

	void OnClickedNotifications()
	{
		// Until the player has been asked, a click opens the request prompt instead of toggling
		// the setting.
		if (Save.askedForNotifications)
			Save.opt_notifications = !Save.opt_notifications;
		else
			Panel_NotificationRequest.inst.DisplayPrompt(Panel_NotificationRequest.NotificationRequestContext.Settings);
	}

	void OnClickedBattery()
	{
		Save.opt_conserveBattery = !Save.opt_conserveBattery;
		// The frame rate is 30 while conserving battery, otherwise 60.
		Application.targetFrameRate = Save.opt_conserveBattery ? 30 : 60;
	}

	// Clicks the row at index, as its own button does.
	public void OnClickedRow(int index)
	{
		// The index follows the order of CreateRows and is valid only after the first focus has
		// built the rows.
		buttons[index].OnClicked();
	}

	protected override void OnGainedFocus(ContainerFocusReason reason)
	{
		base.OnGainedFocus(reason);
		if (buttons.Count == 0)
			CreateRows();
		for (int i = 0; i < buttons.Count; i++)
			buttons[i].Populate(configs[i]);
		_root.SetActive(true);
		_mainCanvasGroup.SetCanvas(true, 0.3f);
	}

	protected override void OnLostFocus(ContainerFocusReason reason)
	{
		base.OnLostFocus(reason);
		// Being covered by another panel keeps this one shown and unsaved; only leaving the stack
		// saves and closes it.
		if (reason == ContainerFocusReason.FocusMovedDownStack)
		{
			GM.inst.SaveGame();
			StartCoroutine(FadeAndClose());
		}
	}

	IEnumerator FadeAndClose()
	{
		_mainCanvasGroup.SetCanvas(false, 0.3f);
		yield return new WaitForSeconds(0.3f);
		_root.SetActive(false);
	}
}
