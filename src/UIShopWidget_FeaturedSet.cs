/*
 * Shows today's featured card set with its name, description, price and contents, and sells the
 * whole set for coins. A purchase deducts the cost, updates the daily and lifetime purchase
 * records, opens the set's gift pack and repopulates. A notification prompt follows once the gift
 * is dismissed.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.UI;

public class UIShopWidget_FeaturedSet : UIShopWidget
{
    public LocalizationLabel_Format featuredSetName;
    public LocalizationLabel_Format featuredSetDescription;
    public UIKey_CoinButton featuredSetKey;
    public UICardSlot[] featuredCardSlots;

    public override bool ShouldShowWidget()
    {
        return true;
    }

    public override void Populate()
    {
        base.Populate();

        CardSet set = CardM.inst.todaysSet;

        if (set != null)
        {
            featuredSetName.PopulateText(set.cardSetName, new string[0]);
            featuredSetDescription.PopulateText(set.cardSetDescription, new string[0]);
            // The price key is optional; without it the set still shows, just with no cost.
            if(featuredSetKey!=null)
                featuredSetKey.SetCost(CardM.inst.FeaturedSetTotalCost);

            // set.contents must have at least as many entries as there are slots; each shown time
            // is doubled when the time doubler is owned.
            for (int c = 0; c < featuredCardSlots.Length; c++)
            {
                CardData data = set.contents[c].CreateData();
                data.timeRemaining  = CardM.inst.cardSetDuration;
                if (GM.inst.currentSaveData.hasTimeDoubler)
                    data.timeRemaining *= 2f;
                CardData prevData   = GM.inst.currentSaveData.GetCardData(set.contents[c]);

                if (prevData != null)
                {
                    data.uses           = prevData.uses;
                    data.updated        = prevData.updated;
                }

                featuredCardSlots[c].Populate(set.contents[c], data, false, false); 
            }
        }
    }

    public void OnClicked_FeaturedSet()
    {
        // FeaturedSetTotalCost is read here and again for the deduction, both before the daily
        // count is incremented.
        Analytics.CustomEvent("Spend_Coins", new Dictionary<string, object>
        {
            { "Type", "Buy Card Set" },
            { "Amount", CardM.inst.FeaturedSetTotalCost },
        });

        // deduct cost
        GM.inst.currentSaveData.DeductCoins(CardM.inst.FeaturedSetTotalCost);

        // record number of times featured set bought today
        GM.inst.currentSaveData.timesCurrentSetPurchasedToday++;

        // record the times set's ever been purchased
        CardSetData setData = GM.inst.currentSaveData.GetSetData(CardM.inst.todaysSet);

        // An existing record has its lifetime count incremented; otherwise a new record is created
        // from the set and added to the save.
        if (setData != null)
        {
            setData.timesPurchased++;
        }
        else
        {
            setData = CardM.inst.todaysSet.CreateData();
            GM.inst.currentSaveData.purchasedSets.Add(setData);
        }

        // give the pack + override time duration
        GiftPack gift = CardM.inst.GetCurrentSetPack();

        // show gift
        GM.inst.currentSaveData.LogShopEvent(ShopEvent.FeaturedSetCurrent);
        Panel_GiftPackAward.inst.OpenGift(gift, OnFinishedGift);
        // Repopulating refreshes the display after the purchase records change.
        Populate();
    }

    void OnFinishedGift()
    {
        Panel_NotificationRequest.inst.DisplayPrompt(Panel_NotificationRequest.NotificationRequestContext.Shop);
    }
}
