/*
 * A shop widget for a weekend card bundle. Populate shows the weekend view, with filled card slots
 * and a coin price, only when it is the weekend and the save's set is ready. Otherwise it shows
 * the weekday view, with a ready marker or progress toward the set, and then sizes itself to the
 * active view. Buying with coins or finishing a rewarded ad builds a GiftPack from the stored
 * cards, raises a per-weekend counter, logs a shop event and opens the gift panel. When the gift
 * panel closes, the price is refreshed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Analytics;

[System.Serializable]
public class UIShopWidget_WeekendSet : UIShopWidget
{
    public GameObject weekdayRoot;
    public GameObject weekdayReady;
    public GameObject weekdayNotReady;

    public GameObject weekendRoot;

    public UIKey_CoinButton button;
    public UIKey_AdButton adButton;
    public Slider progressSlider;
    public LocalizationLabel_Format progressLabel;
    public LocalizationLabel_Format playTime;
    public GameObject weekdayTimerRoot;
    public GameObject weekendTimerRoot;

    public UICardSlot[] cardSlots;
    /// <summary>
    /// Filled by Populate only in the weekend view. The buy and ad handlers copy whatever Populate
    /// last stored here.
    /// </summary>
    List<Card> weekendSet = new List<Card>();

    public override bool ShouldShowWidget()
    {
        return true;
    }

    public override void Populate()
    {
        base.Populate();
        adButton.updateNow = true;
        // The same 30 is the scale of the countdown computed below.
        playTime.PopulateText("IAP_WEEKEND_DESC", "30");
        weekdayTimerRoot.SetActive(!GM.inst.IsWeekend());
        weekendTimerRoot.SetActive(GM.inst.IsWeekend());

        if (GM.inst.IsWeekend() && GM.inst.currentSaveData.IsWeekendSetReady())
        {
            // it is the weekend!
            weekendRoot.SetActive(true);
            weekdayRoot.SetActive(false);

            weekendSet = GM.inst.currentSaveData.GetWeekendSet();
            // One slot per card, so cardSlots needs at least as many entries as the set. Each
            // card's timer is weekendSetDuration times 60, so 45 gives 2700.
            for (int i = 0; i < weekendSet.Count; i++)
            {
                var dat = weekendSet[i].CreateData();
                dat.timeRemaining = GM.inst.currentShopInventory.weekendSetDuration * 60f;
                cardSlots[i].Populate(weekendSet[i], dat, false, false);
            }
            
            button.SetCost(CalculateWeekendDealCost());
        }
        else
        {
            // Standard View
            weekendRoot.SetActive(false);
            weekdayRoot.SetActive(true);

            if (GM.inst.currentSaveData.IsWeekendSetReady())
            {
                weekdayReady.SetActive(true);
                weekdayNotReady.SetActive(false);
            }
            else
            {
                weekdayReady.SetActive(false);
                weekdayNotReady.SetActive(true);

                progressSlider.value = GM.inst.currentSaveData.GetNormalisedWeekendSetProgress();
                // The remaining count is 30 scaled by the unfinished fraction and rounded, then
                // clamped to 1–30. Progress 0.5 gives 15; progress 0.99 rounds to 0 and is shown
                // as 1.
                float textVal = Mathf.RoundToInt(30f - (30f * GM.inst.currentSaveData.GetNormalisedWeekendSetProgress()));
                textVal = Mathf.Clamp(textVal, 1f, 30f);
                progressLabel.PopulateText("IAP_WEEKEND_LEFT", textVal.ToString());
            }      
        }

        // The height follows the active view: 170 for weekday, 345 for weekend.
        _rectTransform.SetSizeWithCurrentAnchors(RectTransform.Axis.Vertical, weekdayRoot.activeSelf ? 170 : 345);
    }

    /// <summary>
    /// The price rises linearly with purchases this weekend. With a base of 100, an increment of 50
    /// and two earlier purchases, the price is 200.
    /// </summary>
    private int CalculateWeekendDealCost()
    {
        int cost = GM.inst.currentShopInventory.weekendCost;
        cost += GM.inst.currentSaveData.timesPurchasedWeekendDealThisWeekend * GM.inst.currentShopInventory.weekendConstInc;
        return cost;
    }
    
    public void OnClickedBuy()
    {
        // The deduction and the analytics amount both read the price before the counter is
        // incremented, so they agree. Moving the increment earlier would record the next price.
        GM.inst.currentSaveData.DeductCoins(CalculateWeekendDealCost());
        GiftPack gift = new GiftPack();
        gift.type = GiftPackType.WeekendDeal;
        gift.cards = new List<Card>(weekendSet);
        gift.overrideDuration = GM.inst.currentShopInventory.weekendSetDuration * 60f;
        Analytics.CustomEvent("Spend_Coins", new Dictionary<string, object> { { "Type", "Weekend Set" }, { "Amount", CalculateWeekendDealCost() } });
        GM.inst.currentSaveData.timesPurchasedWeekendDealThisWeekend++;
        GM.inst.currentSaveData.LogShopEvent(ShopEvent.WeekendDealCoins);
        Panel_GiftPackAward.inst.OpenGift(gift, OnFinishedGift);
    }

    void OnFinishedGift()
    {
        // Runs after the gift panel closes. The price is recomputed from the incremented counter,
        // then a notification prompt is offered.
        button.SetCost(CalculateWeekendDealCost());
        Panel_NotificationRequest.inst.DisplayPrompt(Panel_NotificationRequest.NotificationRequestContext.WeekendDeal);
    }

    public void OnClickedWatchAd()
    {
        AdManager.inst.PlayVideoAd(AdTimerType.WeekendDeal, OnFinishedAd);
    }

    void OnFinishedAd(bool state)
    {   
        // A false result gives nothing. A success counts the ad view and awards the same pack as a
        // coin purchase, without taking coins.
        if (!state)
            return;
        GM.inst.currentSaveData.timesWatchedAdForWeekendDealThisWeekend++;
        GiftPack gift = new GiftPack();
        gift.type = GiftPackType.WeekendDeal;
        gift.cards = new List<Card>(weekendSet);
        gift.overrideDuration = GM.inst.currentShopInventory.weekendSetDuration * 60f;
        GM.inst.currentSaveData.LogShopEvent(ShopEvent.WeekendDealAd);
        Panel_GiftPackAward.inst.OpenGift(gift, OnFinishedGift);
    }
}
