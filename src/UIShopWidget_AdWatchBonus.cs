/*
 * Offers a timed gem bonus for watching an ad, showing a countdown while the bonus is active and
 * the ad button otherwise. Update calls Populate every frame to keep this state current.
 */
using UnityEngine;

public class UIShopWidget_AdWatchBonus : UIShopWidget
{
    public UIKey_AdButton watchAdButton;
    public GameObject countdown;
    public LocalizationLabel_Format description;

    public override bool ShouldShowWidget()
    {
        return true;
    }

    public override void Populate()
    {
        base.Populate();

        watchAdButton.updateNow = true;

        if (GM.inst.currentSaveData.IsGemBonusActive())
        {
            watchAdButton.gameObject.SetActive(false);
            countdown.SetActive(true);
        }
        else
        {
            watchAdButton.gameObject.SetActive(true);
            watchAdButton.updateNow = true;
            countdown.SetActive(false);
            // Disabled equal to availability means the button state is wrong, so SetDisabled is
            // called only on a change, not every frame.
            if (watchAdButton.disabled == AdManager.inst.IsAdAvailable)
                watchAdButton.SetDisabled(!AdManager.inst.IsAdAvailable);
        }
    }

    void OnEnable()
    {
        description.PopulateText("IAP_GEM_DOUBLE_DESC", new string[] { GM.inst.currentShopInventory.gemD.ToString() });
    }

    void Update()
    {
        Populate();
    }

    public void OnClicked_WatchAd()
    {
        AdManager.inst.PlayVideoAd(AdTimerType.TimedDblGems, AdComplete);
    }

    void AdComplete(bool status)
    {
        if (!status)
            return;
        GM.inst.currentSaveData.LogShopEvent(ShopEvent.GemDoublerAd);
        // Only a completed ad sets the expiry, which is now plus gemD minutes; for example, gemD
        // 30 makes the bonus end 30 minutes from now.
        GM.inst.currentSaveData.gemBonusExpires = GM.inst.GetNowTime().AddMinutes(GM.inst.currentShopInventory.gemD);
    }
}
