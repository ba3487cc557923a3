/*
 * Asks the player once per save whether to enable notifications, with a message that fits the
 * calling context. The "asked" flag is set as the prompt opens, and the OK or Cancel choice is
 * saved. Closing deactivates the root and pops the container.
 */
using UnityEngine;

public class Panel_NotificationRequest : UIContainer
{
	private void Awake()
	{
		Panel_NotificationRequest.inst = this;
	}

	/// <summary>
	/// Returns at once if this save was asked before. The flag is set before the prompt shows, so
	/// any later call does nothing.
	/// </summary>
	public void DisplayPrompt(Panel_NotificationRequest.NotificationRequestContext context)
	{
		if (GM.inst.currentSaveData.askedForNotifications)
		{
			return;
		}
		// DigBots and any other value use this default key.
		string messageKey = "DIGBOT_NOTIFICATION_REQUEST";
		switch (context)
		{
		case Panel_NotificationRequest.NotificationRequestContext.Shop:
			messageKey = "SHOP_NOTIFICATION_REQUEST";
			break;
		case Panel_NotificationRequest.NotificationRequestContext.WeekendDeal:
			messageKey = "WEEKEND_NOTIFICATION_REQUEST";
			break;
		case Panel_NotificationRequest.NotificationRequestContext.Settings:
			messageKey = "SETTINGS_NOTIFICATION_REQUEST";
			break;
		}
		GM.inst.currentSaveData.askedForNotifications = true;
		this.messageText.PopulateText(messageKey, new string[0]);
		this._root.SetActive(true);
		base.FocusOnThis();
	}

	public void OnClicked_Ok()
	{
		GM.inst.currentSaveData.opt_notifications = true;
		GM.inst.SaveGame(true, true);
		this.Close(true);
	}

	public void OnClicked_Cancel()
	{
		GM.inst.currentSaveData.opt_notifications = false;
		GM.inst.SaveGame(true, true);
		this.Close(false);
	}

	/// <summary>
	/// If the cancel button is visible, back or cancel input counts as a decline; otherwise it
	/// counts as OK.
	/// </summary>
	protected override void OnCancel()
	{
		base.OnCancel();
		if (this.cancelRect.gameObject.activeInHierarchy)
		{
			this.OnClicked_Cancel();
		}
		else
		{
			this.OnClicked_Ok();
		}
	}

	private void Close(bool state)
	{
		this._root.SetActive(false);
		UIContainer.ForceGoBack();
	}

	[ContextMenu("Show Notify 1")]
	private void ShowMessage1()
	{
		this.DisplayPrompt(Panel_NotificationRequest.NotificationRequestContext.DigBots);
	}

	[ContextMenu("Show Notify 2")]
	private void ShowMessage2()
	{
		this.DisplayPrompt(Panel_NotificationRequest.NotificationRequestContext.Shop);
	}

	[ContextMenu("Show Notify 3")]
	private void ShowMessage3()
	{
		this.DisplayPrompt(Panel_NotificationRequest.NotificationRequestContext.WeekendDeal);
	}

	[ContextMenu("Show Notify 4")]
	private void ShowMessage4()
	{
		this.DisplayPrompt(Panel_NotificationRequest.NotificationRequestContext.Settings);
	}

	public static Panel_NotificationRequest inst = null;

	public GameObject _root;

	public RectTransform okRect;

	public RectTransform cancelRect;

	public LocalizationLabel_Format messageText;

	public enum NotificationRequestContext
	{
		DigBots,
		Shop,
		WeekendDeal,
		Settings
	}
}
