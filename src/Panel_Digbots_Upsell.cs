/*
 * Offers automatic bucket emptying for dig bots either as a purchase or through a rewarded ad. A
 * purchase empties every bot and sets the permanent autoBots flag; an ad empties every bot and
 * starts a period lasting the shop's timerDigBotAd, then saves. Opening the panel marks the upsell
 * as shown. After either succeeds, the input is cancelled and the Panel_Digbots displays refresh
 * one frame later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class Panel_Digbots_Upsell : UIContainer
{
	public static Panel_Digbots_Upsell inst = null;

	public GameObject _root;
	public CanvasGroup _mainCanvasGroup;


	public LocalizationLabel_Format autoAdInfo;
    public UIKey_AdButton adButton;
	void Awake()
	{
		inst = this;
	}

	protected override void OnGainedFocus(ContainerFocusReason reason)
	{
		base.OnGainedFocus(reason);

        Panel_TutorialInGame.inst.Cache();
        autoAdInfo.PopulateText("IAP_AUTO_BUCKET_TEMP", (GM.inst.currentShopInventory.timerDigBotAd / 60).ToString());

        // Also set here, so the upsell counts as shown however it was opened.
        GM.inst.currentSaveData.shownBotUpsell = true;

		_root.SetActive(true);
		Show(true, false);

        adButton.updateNow = true;
    }

	protected override void OnLostFocus(ContainerFocusReason reason)
	{
		base.OnLostFocus(reason);

		// Fades out only on a close down the stack.
		if (reason == ContainerFocusReason.FocusMovedDownStack)
		{
			Show(false, false);
		}
	}

	public void Show(bool state, bool instant = false)
	{
		_mainCanvasGroup.alphaTo(0.3f, state == true ? 1f : 0f);
		_mainCanvasGroup.blocksRaycasts = state;
		_mainCanvasGroup.interactable = state;
	}

    public void OnClicked_Upsell()
    {
        Purchaser.inst.BuyProduct(IAPItem.AutoDigBots, OnPurchaseComplete);
    }

    void OnPurchaseComplete(IAPResults result)
    {
        if (result == IAPResults.Success)
        {
            DBM.inst.EmptyAllDigBots();
            GM.inst.currentSaveData.autoBots = true;

			StartCoroutine(WaitAFrame());

			CancelInput();
        }
    }

    public void OnClicked_WatchAd()
    {
        AdManager.inst.PlayVideoAd (AdTimerType.AutoDigbots, OnFinishedAd);
    }

    public void OnFinishedAd(bool success)
    {
        // A failed or skipped ad grants nothing.
        if (!success)
            return;
        DBM.inst.EmptyAllDigBots();
        GM.inst.currentSaveData.SetDigBotAdPeriod(GM.inst.currentShopInventory.timerDigBotAd);
        GM.inst.SaveGame(true, false);

		StartCoroutine(WaitAFrame());
		CancelInput();
    }

    /// <summary>
    /// Refreshes the bot displays on the frame after the buckets are emptied.
    /// </summary>
    IEnumerator WaitAFrame()
    {
        yield return null;
        Panel_Digbots.inst.UpdateDisplays();
    }
}
